/*
 * A Unity component implementing ISomeManager whose DoManagement only writes a log line.
 */
using UnityEngine;

namespace Game
{
	public class ManagerAsMonoBehaviour : MonoBehaviour, ISomeManager
	{
		public ManagerAsMonoBehaviour()
		{
		}
		public void DoManagement()
		{
			Debug.Log("Manager implemented as MonoBehaviour");
		}
	}
}
