/*
 * Moves a rigidbody each frame from player input: horizontal mouse motion turns it, and the
 * movement axes walk it relative to its own facing.
 */
namespace EasyMuffledSound.Samples
{
	using UnityEngine;


	public class MoveController : MonoBehaviour
	{
		[SerializeField]
		public float	WalkSpeed = 1;
		[SerializeField]
		public float	RotateSpeed = 1;
		[SerializeField]
		public Rigidbody	Rigidbody;


		void Reset()
		{
			Rigidbody = GetComponent<Rigidbody>();
		}


		void Update()
		{
			var rotate = new Vector3(0, Input.GetAxis("Mouse X"), 0);
			// Only yaw is applied; the mouse delta becomes degrees about the up axis.
			Rigidbody.MoveRotation(Rigidbody.rotation * Quaternion.Euler(rotate * RotateSpeed));

			var move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			// TransformDirection makes the input local, so forward follows the body's current
			// heading.
			Rigidbody.MovePosition(Rigidbody.position + (transform.TransformDirection(move) * WalkSpeed * Time.deltaTime));
		}
	}
}
