using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovementController : MonoBehaviour
{
    public float BobbingDelta;
    public float BobbingPeriod;

    public Transform PlayerCam;

    private PlayerScript Player;
    private Transform _myTransform;
    private CharacterController _controller;

    public float StartSpeed;
    public float RunSpeed;

    [HideInInspector]
    public float Speed;

    private IEnumerator _movementBobbingEnum;

    // идентификаторы пальцев игрока, находящихся на экране смартфона
    private int? _leftId;
    private int? _rightId;

    // Координаты пальца левой руки в самом начале касания экрана
    private Vector2 _leftTouchStartPos;

    // Координаты пальца правой руки в предыдущем кадре
    private Vector2 _rightTouchPrevPosition;

    // Радиус, в котором игрок способен перемешать палец левой руки для достижения максимальной скорости
    public float TouchAreaRadius;
    private float _radius;

    public float ViewAngle;

    [HideInInspector]
    public bool bRun;
    [HideInInspector]
    public float RunStartTime;

    [Range(0f, 1f)]
    public float Sensitivity;
    [Range(0f, 2f)]
    public float YSensitivity;

    private void Start()
    {
        // Treats a reported dpi below 0.1 as unknown and falls back to 216, so TouchAreaRadius is
        // in inches. At 216 dpi a radius of 0.5 gives a 108-pixel stick.
        _radius = (Screen.dpi < 0.1f ? 216f : Screen.dpi) * TouchAreaRadius;
        // The bobbing iterator is created once and advanced only while moving, so the bob phase
        // and the left/right step alternation carry over between walks.
        _movementBobbingEnum = MovementBobbing();
        Player = GetComponent<PlayerScript>();
        _myTransform = transform;
        _controller = GetComponent<CharacterController>();
    }

    private void Update()
    {
        // Если палец с левым идентификатором более не касается экрана (вообще или
        // стал правым), следует освободить данный идентификатор (сделать его null)
        if (!AnyTouch(Input.touches, touch => touch.fingerId == _leftId))
            _leftId = null;

        // Аналогично с правым идентификатором
        if (!AnyTouch(Input.touches, touch => touch.fingerId == _rightId))
            _rightId = null;

        foreach (Touch touch in Input.touches)
        {
            // начало касания
            if (touch.phase == TouchPhase.Began)
            {
                // если после касания координата х положения пальца больше 0.4 ширины экрана - правый палец, иначе - левый палец 
               if (touch.position.x > Screen.width * 0.4f)
                {
                    // если правый идентификатор пуст - присваиваем соответствующий id и координаты пальца
                    if (_rightId == null)
                    {
                        _rightId = touch.fingerId;
                        _rightTouchPrevPosition = touch.position;
                    }
                }
                else
                {
                    // если левый идентификатор пуст - присваиваем соответствующий id и начальные координаты пальца
                    if (_leftId == null)
                    {
                        _leftId = touch.fingerId;
                        _leftTouchStartPos = touch.position;
                    }
                }
            
                //Player can also interact with items in the world with touch commands
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit)) {
                    // The string lookup only gates the call; the pick-up itself runs through
                    // whichever of the three item scripts the object carries.
                    if (hit.collider.gameObject.GetComponent("PickableItem") != null) {
                        HealScript heal = hit.collider.gameObject.GetComponent<HealScript>();
                        if (heal != null) heal.OnMouseUpAsButton();

                        KeyScript key = hit.collider.gameObject.GetComponent<KeyScript>();
                        if (key != null) key.OnMouseUpAsButton();

                        CollectItemScript collectItem = hit.collider.gameObject.GetComponent<CollectItemScript>();
                        if (collectItem != null) collectItem.OnMouseUpAsButton();
                    }
                }  
            }

            // отжатие пальца
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                // если отжатый палец левый, освобождаем левый идентификатор
                if (touch.fingerId == _leftId)
                    _leftId = null;

                // аналогично с правым пальцем
                if (touch.fingerId == _rightId)
                    _rightId = null;
            }
        }

        // движение игрока с учётом положения его пальца
        MovePlayer();
    
        // вращение головы игрока при смещении правого пальца по экрану
        RotateHead();
    }

    // вращение головы игрока при смещении правого пальца по экрану
    private void RotateHead()
    {
        // если в данный момент есть палец на правой части экрана
        if (_rightId != null)
        {
            // Найдём положение пальца, выполняющего жест движения
            var maybeTouch = FirstTouch(Input.touches, touch1 => touch1.fingerId == _rightId);

            // Если такого не нашлось, ничего не делаем
            if (maybeTouch == null)
                return;

            // Распаковываем значение, которое мы присвоили типу Touch?
            var touch = maybeTouch.Value;

            // Вычислим разницу между положениями пальца сейчас и в прошлом кадре
            // (вектор направления движения пальца)
            var touchPositionDelta = touch.position - _rightTouchPrevPosition;

            // Pitch is the camera's x angle. A finger moving up lowers it, which tilts the view
            // up, and YSensitivity scales only this axis. At 216 dpi with Sensitivity 1, a
            // 10-pixel drag turns by 10 * 216 * 0.0025 = 5.4 degrees.
            var X = PlayerCam.localRotation.eulerAngles.x - touchPositionDelta.y * (Screen.dpi < 0.1f ? 216f : Screen.dpi) * 0.0025f * Mathf.Clamp(Sensitivity, 0f, 1f) * YSensitivity; // вычисляем вращение по оси камеры
            // Yaw turns the whole body, so walking follows the view direction.
            var Y = _myTransform.localRotation.eulerAngles.y + touchPositionDelta.x * (Screen.dpi < 0.1f ? 216f : Screen.dpi) * 0.0025f * Mathf.Clamp(Sensitivity, 0f, 1f); // вычисляем вращение по оси игрока

            // ограничения на вращение по оси камеры
            if (X > ViewAngle && X < 180f)
                X = ViewAngle;
            if (X >= 180f && X < 360f - ViewAngle)
                X = 360f - ViewAngle;

            // непосредственное вращение
            PlayerCam.localRotation = Quaternion.Euler(X,0f,0f); // поворот оси камеры по оси x
            _myTransform.localRotation = Quaternion.Euler(0f, Y, 0f); // поворот оси игрока по оси y

            // положение правого пальца в данном кадре
            _rightTouchPrevPosition = touch.position;
        }
    }

    /// <summary>
    /// Plain loops over the touch array in place of LINQ.
    /// </summary>
    private static bool AnyTouch (IEnumerable< Touch > touches, Func< Touch, bool > condition)
    {
        foreach (var touch in touches)
            if (condition(touch))
                return true;

        return false;
    }

    private static IEnumerable< Touch > WhereTouch (IEnumerable< Touch > touches, Func< Touch, bool > condition)
    {
        var result = new List< Touch >();

        foreach (var touch in touches)
            if (condition(touch))
                result.Add(touch);

        return result;
    }

    /// <summary>
    /// Returns null when no touch matches, so a finger id kept from an earlier frame can be told
    /// apart from a touch that is present.
    /// </summary>
    private static Touch? FirstTouch (IEnumerable< Touch > touches, Func< Touch, bool > condition)
    {
        foreach (var touch in touches)
            if (condition(touch))
                return touch;

        return null;
    }
    
    /// <summary>
    /// Speed is only set in Run, so the player does not move until Run has been called at least
    /// once.
    /// </summary>
    private void MovePlayer()
    {    
        // если в данный момент есть палец на левой части экрана
        Vector3 velocity = Vector3.zero;
        if (_leftId != null)
        {
            // Найдём положение пальца, выполняющего жест движения
            var maybeTouch = FirstTouch(Input.touches, touch => touch.fingerId == _leftId);

            // Если такого не нашлось, ничего не делаем
            if (maybeTouch != null)
            {
                // Распаковываем значение, которое мы присвоили типу Touch?
                var touch = maybeTouch.Value;
                // Вычисляем вектор скорости, значение его координат будет в пределах [-1, 1]
                var vel = Vector2.ClampMagnitude(touch.position - _leftTouchStartPos, _radius) / _radius;

                // Переносим координаты вектора скорости в базис трёхмерной системы
                velocity = _myTransform.TransformDirection(new Vector3(vel.x, 0, vel.y));
            }

            // Умножаем на скорость движения
            velocity *= Speed;
        }

        // Двигаемся по равнине
        _controller.SimpleMove(velocity);

        // Below 0.01 on both axes the bob stops and the camera height is eased back to 0 by 20%
        // each frame.
        if (Math.Abs(velocity.x) > 0.01f || Math.Abs(velocity.z) > 0.01f)
            _movementBobbingEnum.MoveNext();
        else PlayerCam.localPosition = Vector3.Lerp(PlayerCam.localPosition, new Vector3(PlayerCam.localPosition.x, 0f, PlayerCam.localPosition.z), 0.2f);
    }


    private IEnumerator MovementBobbing ()
    {
        // The rest position is captured on the first MoveNext, which is the first frame of
        // movement, not in Start.
        Vector3 startposition = PlayerCam.localPosition;
        IEnumerator<float> clampposenum = ClampCamPos();
        while (true)
        {
            clampposenum.MoveNext();
            // The camera moves halfway toward its target each frame, which smooths the triangle
            // wave from ClampCamPos.
            PlayerCam.localPosition = Vector3.Lerp(PlayerCam.localPosition, startposition + new Vector3(0f, clampposenum.Current, 0), 0.5f);
            yield return null;
        }
    }


    /// <summary>
    /// This is a triangle wave between -BobbingDelta and +BobbingDelta that takes BobbingPeriod
    /// seconds per half sweep. A step sound plays at each bottom, alternating left and right feet.
    /// If BobbingPeriod is 0 or less the position never changes.
    /// </summary>
    private IEnumerator< float > ClampCamPos ()
    {
        bool left = false;
        float position = 0;
        bool direction = false;
        while (true)
        {
            if (!direction)
            {
                if (BobbingPeriod > 0.0f)
                {
                    position -= (BobbingDelta / BobbingPeriod) * Time.smoothDeltaTime;
                }
                yield return position;
                // An empty LeftStep or RightStep array makes the index below throw.
                if (position <= -BobbingDelta)
                {
                    AudioClip AC;
                    if (left)
                    {
                        int number = UnityEngine.Random.Range(0, Player.LeftStep.Length);
                        AC = Player.LeftStep[number];
                    }
                    else
                    {
                        int number = UnityEngine.Random.Range(0, Player.RightStep.Length);
                        AC = Player.RightStep[number];
                    }
                    left = !left;
                    StartCoroutine(PlayStep(AC));
                    direction = true;
                }
            }
            else
            {
                if (BobbingPeriod > 0.0f)
                {
                    position += (BobbingDelta / BobbingPeriod) * Time.smoothDeltaTime;
                }
                yield return position;
                if (position >= BobbingDelta)
                {
                    direction = false;
                }
            }
        }
    }

    /// <summary>
    /// Running uses a smaller, faster bob than walking: 0.01 over 0.08 s against 0.015 over 0.17 s.
    /// RunStartTime is stamped only when running starts.
    /// </summary>
    public void Run(bool parRun)
    {   
        if (parRun)
        {
            BobbingDelta = 0.01f;
            BobbingPeriod = 0.08f;
            Speed = RunSpeed;
            RunStartTime = Time.time;
        }
        else
        {
            BobbingDelta = 0.015f;   
            Speed = StartSpeed;
            BobbingPeriod = 0.17f;
        }
        bRun = parRun;
    }

    IEnumerator PlayStep(AudioClip AC)
    {
        // A random delay of up to 0.08 s and a volume between 15% and 50% of the SFX level keep
        // repeated steps from sounding the same.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.08f));
        float volume = UnityEngine.Random.Range(SoundManager.GetVolumeSFX() * 0.15f, SoundManager.GetVolumeSFX() * 0.5f);
        SoundManager.PlaySFX(Player.AS, AC, false, 0f, volume);
    }
}
