/*
 * Spins a child indicator while the lobby waits for data, and stops after about ten seconds. At
 * that point it marks MainLobbyController's data state Complete and deactivates itself, which ends
 * the wait even if no data has arrived.
 */
using UnityEngine;

public class LobbyWaitingIndicator : MonoBehaviour 
{
    private const float SnapAngle = 0f;
	private const float RotSpeed = 540.0f;

    private Transform Indicator;
	private Vector3 vRot;
	private float fEndTime;

	private void Awake()
	{
        Indicator = this.transform.FindChild("Anchor_Center/Panel/Indicator");
	}

	private void Start()
	{
		fEndTime = Time.time + 10f;
	}
	
	private void Update()
	{
        if (Indicator == null) return;

		// The angle comes from unscaled real time, so the spin keeps going when the time scale is
		// zero. The timeout uses scaled Time.time.
		vRot.z = Time.realtimeSinceStartup * RotSpeed;
        Indicator.localEulerAngles = vRot;

		// The fEndTime > 0 guard keeps the timeout off until Start has set it.
		if(fEndTime > 0f && fEndTime < Time.time)
		{
			MainLobbyController.GetDataState = MainLobbyController.EGetDataState.Complete;
			gameObject.SetActive(false);
		}
	}
}
