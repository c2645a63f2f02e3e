/*
 * Runs an eject sequence once the eject handle's local x angle passes 45°, timed by countdown
 * falling in seconds from 7. After 0.5 s the hatch gets a Rigidbody and is thrown off, after 2 s
 * the pilot is released and the player blasted upward, and after 5 s the titan's parts are
 * destroyed and explosions spawned. Before the handle is pulled, spc follows whether a pilot is
 * seated.
 */
using UnityEngine;

using FistVR;

namespace PrineRen
{
	public class TitanEject : MonoBehaviour
	{
		public GameObject hatchaudio;

		public GameObject ejectaudio;

		public GameObject titanchara;

		public SphereCollider spc;

		public AutoTitan ai;

		public GameObject screenejct;

		public GameObject aim;

		public GameObject trackpoint;

		public GameObject grableft;

		public GameObject grabright;

		public GameObject gunrotbase;

		public GameObject jxcdelta;

		public GameObject rotgeoprefab;

		public GameObject titanai;

		public GameObject titan;

		public bool ishouldeject = false;

		public KillAfter hatchkill;

		public GameObject explosion;

		public GameObject explode;

		public bool exploded = false;

		public GameObject hatch;

		public GameObject ejecthandle;

		public bool eject = false;

		public bool rigided;

		public bool forced = false;

		public float countdown = 7;

		public TitanEject()
		{

		}

		private void Start()
		{
			hatchkill.enabled = false;
		}

		private void Update()
		{
			if (ai.pilotInSeat)
			{
				if (ejecthandle.transform.localEulerAngles.x < 45f)
				{
					spc.enabled = true;
				}
			}
			if (!ai.pilotInSeat)
			{
				if (ejecthandle.transform.localEulerAngles.x < 45f)
				{
					spc.enabled = false;
				}
			}

			if (ejecthandle.transform.localEulerAngles.x > 45f)
			{
				spc.enabled = false;

				screenejct.transform.localEulerAngles = new Vector3(90, 0, 0);

				// Counting stops once countdown drops below zero, so it ends just under 0 and each
				// later stage still sees it below its threshold.
				if (countdown >= 0f)
				{
					countdown -= 1f * Time.deltaTime;
				}

				// rigided and forced are set inside this block, so the hatch Rigidbody and
				// impulses are added only once; eject guards the next stage the same way, and that
				// stage requires this one first.
				if(!rigided && !forced && countdown < 6.5)
				{
					Rigidbody rigidbody = hatch.AddComponent<Rigidbody>();

					rigided = true;

					hatchaudio.SetActive(true);

					rigidbody.AddRelativeForce(new Vector3(0, 7.5f, 10), ForceMode.Impulse);

					rigidbody.AddRelativeTorque(new Vector3(-20, 0, 0), ForceMode.Impulse);

					forced = true;

					hatchkill.enabled = true;
				}

				if(rigided && forced && !eject && countdown < 5f)
				{
					ai.pilotInSeat = false;

					ejectaudio.SetActive(true);

					FistVR.GM.CurrentMovementManager.Blast(Vector3.up, 20f, true);

					eject = true;
				}

				if(countdown < 2f && rigided && forced && eject)
				{
					Destroy(aim);
					Destroy(trackpoint);
					Destroy(grableft);
					Destroy(grabright);
					Destroy(gunrotbase);
					Destroy(jxcdelta);
					Destroy(rotgeoprefab);
					Instantiate(explosion, titanai.transform.position, titanai.transform.rotation);
					Instantiate(explode, titanai.transform.position, titanai.transform.rotation);
					Destroy(titanai);
					Destroy(titan);
				}
			}
		}
	}
}
