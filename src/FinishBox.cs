/*
 * Makes its own object active when activate is called.
 */
using UnityEngine;
namespace Martian{
	public class FinishBox : MonoBehaviour {
		public void activate(){
			gameObject.SetActive(true);
		}
	}
}
