using UnityEngine;

namespace Assets.Scripts.Logic
{
	public class SavePoint : MonoBehaviour
	{
		/// <summary>
		/// Editor marker: two nested white wire cubes, 7 and 8 units wide at CellWidth 10.
		/// </summary>
		void OnDrawGizmos()
		{
			Gizmos.color = Color.white;
			Gizmos.DrawWireCube(transform.position, Vector3.one * GameFieldSettings.Instance.CellWidth * 0.7f);
			Gizmos.DrawWireCube(transform.position, Vector3.one * GameFieldSettings.Instance.CellWidth * 0.8f);
		}
	}
}
