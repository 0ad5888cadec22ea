/*
 * Animates an eclipse HUD effect by shrinking the horizontal texture tiling of a moon renderer
 * over time. EclipseBegin shows the rings and moon and starts the tiling at 2, and Update lowers
 * it toward 1. EclipseEnd hides the rings and lets Update keep lowering it at half speed down to
 * 0.5, after which the moon is reset and hidden.
 */
using UnityEngine;

public class UIHudSkillsEclipse : MonoBehaviour
{
		[SerializeField] MeshRenderer moonClip;
		[SerializeField] GameObject glowRing;
		[SerializeField] GameObject hideRing;
		[SerializeField] float speed;
		Vector2 tiling;
		float tiling_X;
		bool canMove;
		bool moonOff;
		// Use this for initialization
		void Awake ()
		{
				moonClip.enabled = false;
				glowRing.SetActive (false);
				hideRing.SetActive (false);
				canMove = false;
				tiling = new Vector2 (2, 1);
				tiling_X = tiling.x;
				moonClip.material.mainTextureScale = tiling;
				moonOff = false;
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (canMove) {
						if (!moonOff) {
								tiling_X -= Time.deltaTime * speed;
								// Clamps at exactly 1 and stops, so the moon holds there until
								// EclipseEnd; with speed 1 this takes about one second from 2.
								if (tiling_X > 1.0f) {
										tiling.x = tiling_X;
										moonClip.material.mainTextureScale = tiling;
								} else {
										tiling.x = 1.0f;
										moonClip.material.mainTextureScale = tiling;
										canMove = false;
								}
						} else {
								tiling_X -= Time.deltaTime * (speed / 2);

								if (tiling_X >= 0.5f) {
										tiling.x = tiling_X;
										moonClip.material.mainTextureScale = tiling;
								} else {
										canMove = false;
										// Restores the starting tiling of 2 so the next
										// EclipseBegin starts from the same state Awake sets.
										tiling = new Vector2 (2, 1);
										tiling_X = tiling.x;
										moonClip.material.mainTextureScale = tiling;
										moonClip.enabled = false;
										moonOff = false;
								}

						}
				}
		}

		public void EclipseBegin ()
		{
				moonClip.enabled = true;
				hideRing.SetActive (true);
				glowRing.SetActive (true);
				tiling = new Vector2 (2, 1);
				tiling_X = tiling.x;
				moonClip.material.mainTextureScale = tiling;
				canMove = true;
				moonOff = false;

		}

		public void EclipseEnd ()
		{

				hideRing.SetActive (false);
				glowRing.SetActive (false);
				moonOff = true;
				canMove = true;
		}
}
