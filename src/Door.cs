using UnityEngine;
using System;

public class Door : BaseBehaviour
{
	/// <summary>
	/// задержка закрытия
	/// </summary>
	public float CloseDelay;
	/// <summary>
	/// скорость анимации
	/// </summary>
	public float AnimationSpeed = 300.0f;
	/// <summary>
	/// угол поворота двери
	/// </summary>
	public float Angle = 90.0f;
	/// <summary>
	/// дверь
	/// </summary>
	public Transform DoorMesh;
	/// <summary>
	/// луч "глазка" на двери
	/// </summary>
	public GameObject PeepCone;
	/// <summary>
	/// скорость открыыттия глазка
	/// </summary>
	public float PeepSpeed = 0.1f;
	/// <summary>
	/// сколько NPC стучится в дверь
	/// </summary>
	[HideInInspector]
	public bool KnockKnock;
	/// <summary>
	/// сколько жильцов входят в квартиру
	/// через эту дверь
	/// </summary>
	[HideInInspector]
	public int Settlers;
	/// <summary>
	/// мягкий доступ, позволяет входить,
	/// не нарушая приватность
	/// </summary>
	public bool FullAccess;
	/// <summary>
	/// темная зона за этой дверью
	/// </summary>
	public DarkZoneGameplay DarkZone;
	/// <summary>
	/// полный доступ
	/// </summary>
	[HideInInspector]
	public bool FullPermission
	{
		// The collider doubles as the permission flag: a trigger collider lets bodies pass, a
		// solid one blocks them.
		get { return m_DoorCollider.isTrigger; }
		// FullAccess keeps the door passable even when permission is withdrawn.
		set	{ m_DoorCollider.isTrigger = value || FullAccess; }
	}
	/// <summary>
	/// счет для анимации
	/// </summary>
	int m_OpenCounter;
	/// <summary>
	/// угол поворота
	/// </summary>
	float m_Angle;
	/// <summary>
	/// задержка закрытия
	/// </summary>
	float m_Delay = 0;
	/// <summary>
	/// коллайдер двери
	/// </summary>
	Collider m_DoorCollider;
	Vector3 m_PeepConeDump;
	Vector3 m_PeepConeScale;
	NavMeshObstacle m_Obstacle;
	Action m_CancelCallback;

	void Start()
	{
		m_DoorCollider = GetComponent<Collider>();
		if (PeepCone)
		{
			m_PeepConeScale = PeepCone.transform.localScale;
		}
		m_Obstacle = GetComponent<NavMeshObstacle>();
	}

	void Update()
	{
		if (DoorMesh)
		{
			if (m_OpenCounter == 0 && m_Delay > 0.0f)
			{
				m_Delay -= Time.deltaTime;
			}
			// The door stays swung while anyone holds it open or the close delay runs; only then
			// does it turn back to 0 degrees.
			var angle = Mathf.MoveTowardsAngle(DoorMesh.transform.eulerAngles.y, m_OpenCounter > 0 || m_Delay > 0.0f ? m_Angle : 0.0f, Time.deltaTime * AnimationSpeed);
			DoorMesh.transform.eulerAngles = new Vector3(0.0f, angle, 0.0f);

			// Any rotation off zero counts as open, so the navmesh obstacle turns on and the
			// collider moves to layer 2 until the door is fully shut again.
			bool changed = DoorMesh.transform.eulerAngles.magnitude > 0.1f;
			m_Obstacle.enabled = changed;
			m_DoorCollider.gameObject.layer = changed? 2 : 0;
		}

		if (PeepCone && PeepCone.activeSelf)
		{
			// Velocity restarts at zero every frame, so the damping never builds momentum and only
			// eases towards the target scale.
			Vector3 velocity = Vector3.zero;
			PeepCone.transform.localScale = Vector3.SmoothDamp(PeepCone.transform.localScale, m_PeepConeDump, ref velocity, PeepSpeed);
		}
	}

	public bool IsVisualOpened()
	{
		return m_Delay > 0.0f;
	}

	public void Open(Transform _opener)
	{
		Open(_opener.position - transform.position);
	}

	public void Open(Vector3 _direction)
	{
		float dir_abs = Mathf.Abs(_direction.normalized.x);
		if (dir_abs > 0)
		{
			// Open calls are counted; only the first one, and only once the close delay has
			// expired, picks the swing side and cancels a pending peep.
			if (m_OpenCounter++ == 0 && m_Delay <= 0.0f)
			{
				// The swing sign is opposite to the opener's x side: an opener at +x gives -Angle,
				// at -x gives +Angle.
				m_Angle = Angle * (-_direction.normalized.x/dir_abs);
				m_Obstacle.enabled = true;
				if (m_CancelCallback != null)
				{
					m_CancelCallback();
					m_CancelCallback = null;
				}
			}
		}
		else
		{
			// A direction with no x component has no side to swing away from.
			Debug.LogError("Wrong direction " + dir_abs);
		}
	}

	public void ShowPeep(Action _hide_callback)
	{
		if (PeepCone)
		{
			PeepCone.SetActive(true);
			DarkZoneRenderer.instance.NeedRefresh = true;
			m_PeepConeDump = m_PeepConeScale;
			// The cone starts thin in y and z and is grown back to full scale by Update.
			PeepCone.transform.localScale = new Vector3(m_PeepConeScale.x, 0.1f, 0.1f);
			m_CancelCallback = _hide_callback;
		}
	}

	public void HidePeep()
	{
		if (PeepCone)
		{
			PeepCone.SetActive(false);
			DarkZoneRenderer.instance.NeedRefresh = true;
			m_PeepConeDump = m_PeepConeScale;
			PeepCone.transform.localScale = m_PeepConeScale;
			m_CancelCallback = null;
		}
	}

	void OnTriggerEnter(Collider col)
	{
	}

	void OnTriggerExit(Collider col)
	{
	}

	public void Close()
	{
		if (m_OpenCounter > 0)
		{
			// Close is ignored when no opens are pending; the delay starts only when the last
			// holder lets go.
			if(--m_OpenCounter == 0)
			{
				m_Delay = CloseDelay;
			}
		}
	}

	/// <summary>
	/// Drops every pending open at once, resets settlers and withdraws soft access.
	/// </summary>
	public void Arrest()
	{
		if (m_OpenCounter != 0)
		{
			m_OpenCounter = 0;
			// The close delay still applies, so the door swings shut the same way as after a
			// normal close.
			m_Delay = CloseDelay;
		}
		Settlers = 0;
		FullAccess = false;
	}

	public bool IsOpened()
	{
		return m_OpenCounter > 0;
	}
}
