using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Moves CameraObj in its parent's local space towards m_SmoothDamp. Movement stays inside a box
/// taken from BoxCollider2D and inside a zoom range.
/// </summary>
[ExecuteInEditMode]
public class RTSCameraController : MonoBehaviour, SaveLoadHandler
{
    public float DragSpeed = 1.0f;
    public float ZMin;
    public float ZMax;
    public float ZMinLock;
    public float SmoothTime = 1.0f;
    public float ZoomPower = 1.0f;
    public float ScrollShift = 0.1f;
    public float ScrollSpeed = 1.0f;
    public LayerMask BlockingMask;
    public AnimationCurve Curve;
    public AnimationCurve CurveH;
    public float CurvePower = 1f;
    public float CurvePowerH = 1f;
    public float CurveHTreshold;
    public bool BorderScroll;
    public Camera CameraObj;
    public GameObject LightZoneFocus;
    public Transform LockAnchor;

    private Vector2 m_CameraZ;
    private Vector2 m_CameraX;
    private Vector2 m_CameraY;
    private float m_LengthY;
    private float m_LengthX;
    private bool m_AutoZoom;
    private Action m_AutoZoomCallback;

    private Vector3 m_SmoothDamp;

    private bool m_StartDrag;
    private Vector3 m_MouseDownPosition;
    private Vector3 m_Velocity;

    private BoxCollider2D m_Box;
    private BoxCollider2D m_LockBox;

    [HideInInspector]
    public bool LockDrag;
    private Transform m_Target;

    /// <summary>
    /// The write order must match the read order in OnLoad. m_LengthX and the upper zoom limit are
    /// not saved, so they keep the values set in Start.
    /// </summary>
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(CameraObj.transform.localPosition);
        data.Enqueue(m_CameraX);
        data.Enqueue(m_CameraY);
        data.Enqueue(m_LengthY);
        data.Enqueue(m_CameraZ.x);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        CameraObj.transform.localPosition = (Vector3) data.Dequeue();
        // Resetting the goal to the loaded position stops the camera easing back to where it was
        // before loading.
        m_SmoothDamp = CameraObj.transform.localPosition;

        m_CameraX = (Vector2)data.Dequeue();
        m_CameraY = (Vector2)data.Dequeue();
        m_LengthY = (float) data.Dequeue();
        m_CameraZ.x = (float)data.Dequeue();
    }


    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }

    public static RTSCameraController instance { get; private set; }


    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }

    // Use this for initialization
    private void Start()
    {
        // instance is only set in Start, so it is not available to other Awake methods.
        instance = this;

        Camera camera = GetComponentInChildren<Camera>();

        if (CameraObj == null)
        {
            CameraObj = camera;
        }
        m_CameraZ = new Vector2(ZMin, ZMax);

        // Needs two BoxCollider2D on this object: the first is the normal area and the second the
        // basement lock area.
        var boxes = GetComponents<BoxCollider2D>();
        m_Box = boxes[0];
        m_LockBox = boxes[1];

        ApplyBox(m_Box);

        m_SmoothDamp = CameraObj.transform.localPosition;
    }

    void ApplyBox(BoxCollider2D _box)
    {
        Vector2 size = _box.size;
        Vector2 offset = _box.offset;

        // Example: size (20, 10) with offset (2, 0) gives X from -8 to 12 and Y from -5 to 5.
        m_CameraX = new Vector2(-size.x / 2 + offset.x, size.x / 2 + offset.x);
        m_CameraY = new Vector2(-size.y / 2 + offset.y, size.y / 2 + offset.y);

        m_LengthY = size.y;
        m_LengthX = size.x;
    }

    // Update is called once per frame
    private void Update()
    {
        // Release is handled before the block checks, so a drag ended over UI or during auto zoom
        // does not resume later.
        if (Input.GetMouseButtonUp(0))
        {
            m_StartDrag = false;
        }

        if (IsBlocked())
        {
            return;
        }

        if (IsAutoZoom())
        {
            return;
        }


        if (Input.GetMouseButtonDown(0))
        {
            m_MouseDownPosition = Input.mousePosition;
            m_StartDrag = true;
        }
        else if (Input.GetMouseButton(0))
        {
            // Moves below the EventSystem drag threshold are ignored, so plain clicks do not pan.
            // Without an EventSystem there is no threshold.
            if (EventSystem.current != null && Vector3.Distance(m_MouseDownPosition, Input.mousePosition) < EventSystem.current.pixelDragThreshold )
                return;


            if (m_StartDrag)
            {
                CameraDrag(m_MouseDownPosition - Input.mousePosition);

                // The delta is taken from last frame's mouse position, not from the press point.
                m_MouseDownPosition = Input.mousePosition;
            }
        }
    }

    /// <summary>
    /// Upper zoom limit is Curve at y/height times CurvePower plus ZMax. Example: 0.5, 4 and -10
    /// give -8. At or above CurveHTreshold the smaller of that and the CurveH value at x/width is
    /// used.
    /// </summary>
    private float CalcMaxZ()
    {
        return Math.Min(Curve.Evaluate(m_SmoothDamp.y/m_LengthY)*CurvePower + m_CameraZ.y,
                    m_SmoothDamp.y < CurveHTreshold ? float.MaxValue : CurveH.Evaluate(m_SmoothDamp.x/m_LengthX) * CurvePowerH + m_CameraZ.y);
    }

    private void LateUpdate()
    {
        Vector3 input = Input.mouseScrollDelta;
        float aspect = CameraObj.aspect;
        float fov = CameraObj.fieldOfView;
        Vector3 defaultPos = CameraObj.transform.localPosition;

        // Auto zoom ends once the camera is within 0.1 units of its goal. The callback then runs
        // once and is cleared.
        if (IsAutoZoom())
        {
            if (Mathf.Abs((defaultPos - m_SmoothDamp).magnitude) < 0.1)
            {
                if (m_AutoZoomCallback != null)
                {
                    m_AutoZoomCallback();
                    m_AutoZoomCallback = null;
                }

                m_AutoZoom = false;
            }
        }
        else if (input.magnitude != 0 && !IsLayer())
        {
            float delta = input.y*ZoomPower;
            // The delta is cut to what the clamp allows, so the sideways shift below matches the
            // zoom actually applied.
            delta = (Mathf.Clamp(m_SmoothDamp.z + delta, m_CameraZ.x, CalcMaxZ()) - m_SmoothDamp.z);

            m_SmoothDamp.z += delta;
            Ray clickRay = CameraObj.ScreenPointToRay(m_Target ? m_Target.position : Input.mousePosition);
            // Shifts along the ray through the cursor so the point under it stays put while
            // zooming.
            Vector3 deltaMove = clickRay.GetPoint(-defaultPos.z + delta) - clickRay.GetPoint(-defaultPos.z);

            m_SmoothDamp.x += deltaMove.x;
            m_SmoothDamp.y += deltaMove.y;
        }


        if (m_Target)
        {
            SmoothToTarget(m_Target);
        }


        // Half view size at distance z. With a 60° field of view tan is about 0.577, so at z = -10
        // the half height is 5.77 and the 16:9 half width about 10.3. Clamping by these keeps the
        // view edges inside the box.
        float tanFov = Mathf.Tan(Mathf.Deg2Rad * (fov / 2));

        float clampY = Mathf.Abs(m_SmoothDamp.z*tanFov);

        float tanFovX = tanFov*aspect;

        float clampX = Mathf.Abs(m_SmoothDamp.z * tanFovX);

        m_SmoothDamp.x = Mathf.Clamp(m_SmoothDamp.x, m_CameraX.x + clampX, m_CameraX.y - clampX);
        m_SmoothDamp.y = Mathf.Clamp(m_SmoothDamp.y, m_CameraY.x + clampY, m_CameraY.y - clampY);
        m_SmoothDamp.z = Mathf.Clamp(m_SmoothDamp.z, m_CameraZ.x, CalcMaxZ());


        // Velocity restarts at zero each frame, so no speed carries over between frames. Unscaled
        // time keeps the camera moving at timeScale 0.
        Vector3 currentVelocity = Vector3.zero;
        CameraObj.transform.localPosition = Vector3.SmoothDamp(defaultPos, m_SmoothDamp, ref currentVelocity, SmoothTime, float.PositiveInfinity, Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Callbacks accumulate until the zoom finishes. Input stays blocked until the camera reaches
    /// the upper limit.
    /// </summary>
    public void AutoZoom(Action _callback = null)
    {
        if (_callback != null)
        {
            m_AutoZoomCallback += _callback; 
        }

        m_SmoothDamp.z = CalcMaxZ();
        m_AutoZoom = true;
    }

    public void SetTarget(Transform _target)
    {
        m_Target = _target;    
    }

    public void SmoothToTarget(Transform _target)
    {
        // The z goal is kept; only x and y follow the target.
        Vector3 position = _target.position - CameraObj.transform.parent.localPosition;
        m_SmoothDamp = new Vector3(position.x, position.y, m_SmoothDamp.z);

        LightZoneFocus.transform.position = _target.position;
    }

    /// <summary>
    /// Player movement stays locked until the camera reaches the anchor. After that the lock box
    /// and ZMinLock apply.
    /// </summary>
    public void BasementLock()
    {
        BehaviourSingleton<Player>.instance.LockMovement();
        SmoothToTarget(LockAnchor);
        AutoZoom(() =>
        {
            ApplyBox(m_LockBox);
            m_CameraZ.x = ZMinLock;
            BehaviourSingleton<Player>.instance.UnlockMovement();

        });
    }

    public void BasementUnlock()
    {
        ApplyBox(m_Box);
        m_CameraZ.x = ZMin;
    }

    private void CameraDrag(Vector3 _delta)
    {
        if (IsBlocked())
        {
            return;
        }

        if (IsAutoZoom())
        {
            return;
        }

        // The drag is scaled to viewport units times DragSpeed, so pan speed does not depend on
        // screen resolution.
        Vector3 worldSpace = CameraObj.ScreenToViewportPoint(_delta)*DragSpeed;
        m_SmoothDamp.x += worldSpace.x;
        m_SmoothDamp.y += worldSpace.y;
    }

    void OnMouseOver()
    {
        if (!BorderScroll)
            return;

        if (LockDrag)
            return;

        if (IsAutoZoom())
            return;

        // ScrollShift is in viewport units, so 0.1 scrolls when the cursor is in the outer tenth
        // of the screen on any side.
        Vector3 normalize = CameraObj.ScreenToViewportPoint(Input.mousePosition);
        float delta = ScrollSpeed * Time.deltaTime;

        float moveX = 0;
        float moveY = 0;

        if (normalize.x <= ScrollShift)
        {
            moveX -= delta;
        }

        if (normalize.y <= ScrollShift)
        {
            moveY -= delta;
        }

        if (normalize.x >= 1.0f - ScrollShift)
        {
            moveX += delta;
        }

        if (normalize.y >= 1.0f - ScrollShift)
        {
            moveY += delta;
        }

        m_SmoothDamp.x += moveX;
        m_SmoothDamp.y += moveY;
    }

    /// <summary>
    /// Draws the zoom curves against the box for tuning in the scene. The red line marks
    /// CurveHTreshold.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        for (int i = 0; i < Curve.length-1; i++)
        {
            Gizmos.DrawLine(
                transform.position + new Vector3(0, Curve.keys[i].time * m_LengthY, Curve.keys[i].value * CurvePower + ZMax),
                transform.position + new Vector3(0, Curve.keys[i + 1].time * m_LengthY, Curve.keys[i + 1].value * CurvePower + ZMax)
                );
        }

        for (int i = 0; i < CurveH.length-1; i++)
        {
            Gizmos.DrawLine(
                transform.position + new Vector3(CurveH.keys[i].time * m_LengthX, 0, CurveH.keys[i].value * CurvePowerH + ZMax),
                transform.position + new Vector3(CurveH.keys[i+1].time * m_LengthX, 0, CurveH.keys[i+1].value * CurvePowerH + ZMax)
                );
        }

        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position + new Vector3(-m_LengthX/2, CurveHTreshold, ZMax), transform.position + new Vector3(m_LengthX/2,CurveHTreshold, ZMax));
    }

    private bool IsAutoZoom()
    {
        return m_AutoZoom;
    }

    private bool IsLayer()
    {
        // Without an EventSystem no UI lies under the cursor.
        if (EventSystem.current == null)
        {
            return false;
        }

        PointerEventData pointerData = new PointerEventData(EventSystem.current) {position = Input.mousePosition};
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, raycastResults);

        foreach (var result in raycastResults)
        {
            if ((BlockingMask.value & 1 << result.gameObject.layer) != 0)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsBlocked()
    {
        // Without an EventSystem only LockDrag can block input.
        if (EventSystem.current == null)
        {
            return LockDrag;
        }

        return  LockDrag || IsLayer(); 
    }
}
