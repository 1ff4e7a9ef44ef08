/*
 * Tints a mesh's material with a neutral color on reset and with a success or failure color on
 * assignment, and does nothing when no renderer is set.
 */
using UnityEngine;

public class CrateStateListener : MonoBehaviour
{
	#region Variables
		[SerializeField]
		private Color neutralColor = Color.white;
		[SerializeField]
		private Color goodColor = Color.green;
		[SerializeField]
		private Color badColor = Color.red;
		public MeshRenderer meshToColor;
	#endregion

	#region Functions

		private void ResetCrateStateListener()
		{
			if(meshToColor)
			{
				// Setting material.color changes this renderer's own material instance.
				meshToColor.material.color = neutralColor;
			}
		}

		private void AssignCrateStateListener(bool success)
		{
			if(meshToColor)
			{
				if(success)
				{
					meshToColor.material.color = goodColor;
				}
				else
				{
					meshToColor.material.color = badColor;
				}
			}
		}
	#endregion
}
