/*
 * Marks a spawn location with a start direction and, in the editor, shows a yellow wire sphere
 * whose radius is 0.4 of a cell.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
	public class SpawnPoint : MonoBehaviour
	{
		public Snake.Directions StartDirection;

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, GameFieldSettings.Instance.CellWidth * .4f);
        }
	}
}
