/*
 * Shows the item the boss is consuming and changes its sprite in three stages as the item's
 * Duration passes. Start attaches a handler to bigGController.lancheArrive that clears
 * startedEating, spawns a LancheIntro with the type's first sprite, and restarts the stage
 * coroutine. OnStartedEating runs onStartedEating, which BigGController sets to DoSectorDamage, at
 * most once per item, because only a new arrival clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class LanchesSpritesController : MonoBehaviour {

	[System.Serializable]
	public class SpritesByType{
		public Sprite[] sprites;
		public BigGController.FatStuffsType type;
	}

	public SpritesByType[] spritesByType;

	public BigGController bigGController;

	public SpriteRenderer lancheSprite;
	public SpriteRenderer refriSprite;

	public LancheIntro lancheIntro;
	private Coroutine m_lanchesControllerCorotine;

	public System.Action onStartedEating;

	public bool startedEating;

	private void Start () {
		bigGController.lancheArrive = e => {
			startedEating = false;
			// First throws if spritesByType has no entry for the type.
			var spritesType = spritesByType.First(x => x.type == e.Type);

			Instantiate(lancheIntro).ShowIntro(spritesType.sprites[0], e.Type);

			// Stopping the running coroutine keeps two items from writing sprites at once.
			if(m_lanchesControllerCorotine != null){
				StopCoroutine(m_lanchesControllerCorotine);
			}

			m_lanchesControllerCorotine = StartCoroutine(LanchesController(e));
		};
	}

	public void OnStartedEating(){
		if (!startedEating) {
			startedEating = true;

			if (onStartedEating != null) {
				onStartedEating ();
			}
		}
	}

	IEnumerator LanchesController (BigGController.FatStuff e){
		duration = e.Duration;
		// Real time ignores Time.timeScale and starts at the item's arrival, not when eating
		// begins.
		time = Time.realtimeSinceStartup;
		var currentSpritesType = spritesByType.First (x => x.type == e.Type);

		do {
			dif = Time.realtimeSinceStartup - time;

			if (currentSpritesType.type == BigGController.FatStuffsType.Refri || currentSpritesType.type == BigGController.FatStuffsType.SuperFreezeRefri) {
				ProcessLancheSprite (e, currentSpritesType, dif, refriSprite);
			} else {
				ProcessLancheSprite (e, currentSpritesType, dif, lancheSprite);
			}
			
			yield return null;
		} while(Time.realtimeSinceStartup - time < duration);

		m_lanchesControllerCorotine = null;
	}

	void ProcessLancheSprite (BigGController.FatStuff e, SpritesByType currentSpritesType, float dif, SpriteRenderer sprite)
	{
		// Example with Duration 30: sprite 0 up to 15 s, sprite 1 after 15 s, sprite 2 after 22.5
		// s; each entry needs at least three sprites.
		if (dif > e.Duration * 0.75f) {
			sprite.sprite = currentSpritesType.sprites [2];
		} else if (dif > e.Duration * 0.5f) {
			sprite.sprite = currentSpritesType.sprites [1];
		} else {
			sprite.sprite = currentSpritesType.sprites [0];
		}
	}


	public float dif;
	public float duration;
	public float time;
}
