/*
 * Shows one arriving item: ShowIntro sets the image to the given sprite and writes a name, picked
 * at random from the pool for its type, into every Text in lancheName. Start registers two
 * animation callbacks: slot 1 tells the BigGController the intro is done, which sets the arrive
 * trigger and enters BeforeDamage, and slot 0 destroys this object. LanchesSpritesController
 * creates a new instance for each item.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class LancheIntro : MonoBehaviour {

	[System.Serializable]
	public class LancheSprites {
		public BigGController.FatStuffsType type;
		public Sprite sprite;
	}

	public Image lancheSprite;
	public List<Text> lancheName;

	public AnimationDelegateBehaviour animationBehaviour;

	/// <summary>
	/// One name pool per lanche level; SuperSizeLanche uses the fifth, and the drink types use the
	/// two pools below.
	/// </summary>
	private readonly string[] LANCHES_NAMES_1 = { "LAME BURGER", "FAST BURGER", "TOP BURGER", "LIGA BURGER" };
	private readonly string[] LANCHES_NAMES_2 = { "CHEESE BURGER", "CHEESELICIOUS", "FOODLICIOUS BURGER", "CHEESE BURRITO" };
	private readonly string[] LANCHES_NAMES_3 = { "CHEESE BYPASS", "TRIPLE CHEESE", "HOT MIST", "BIG BURGER" };
	private readonly string[] LANCHES_NAMES_4 = { "HEARTBREAKER", "BURGER", "CHEESE MASTODON", "GIGA BURGER", "THE CHUBBINATOR" };
	private readonly string[] LANCHES_NAMES_5 = { "BAD MUTHABURGER", "VEGAN NIGHTMARE", "ATOMIC ULTRA BURGER", "TRIPLE MEATSAUR BURGER" };

	// refri
	private readonly string[] NORMAL_DRINK = { "SODA COLA", "BIG GULP", "BURGER COLA" };
	private readonly string[] COLD_DRINK = { "FROSTBITE COLA", "LAST STRAW", "GLACIER SODA" };


	public void Start(){
		animationBehaviour.callbacks[0] = OnAnimationCompleted;

		animationBehaviour.callbacks[1] = StartIntroAnimation;
	}

	void StartIntroAnimation ()
	{
		// FindObjectOfType returns the first active BigGController it finds.
		FindObjectOfType<BigGController>().OnIntroAnimationCompleted();
	}

	public void ShowIntro (Sprite lancheSprite, BigGController.FatStuffsType type)
	{
		this.lancheSprite.sprite = lancheSprite;

		string resultName = string.Empty;

		// Each type maps to exactly one pool.
		switch (type) {
		case BigGController.FatStuffsType.lanche1:
			resultName = GetTextFromList (LANCHES_NAMES_1);
			break;
		case BigGController.FatStuffsType.lanche2:
			resultName = GetTextFromList (LANCHES_NAMES_2);
			break;
		case BigGController.FatStuffsType.lanche3:
			resultName = GetTextFromList (LANCHES_NAMES_3);
			break;
		case BigGController.FatStuffsType.lanche4:
			resultName = GetTextFromList (LANCHES_NAMES_4);
			break;
		case BigGController.FatStuffsType.Refri:
			resultName = GetTextFromList (NORMAL_DRINK);
			break;
		case BigGController.FatStuffsType.SuperFreezeRefri:
			resultName = GetTextFromList (COLD_DRINK);
			break;
		case BigGController.FatStuffsType.SuperSizeLanche:
			resultName = GetTextFromList (LANCHES_NAMES_5);
			break;
		}

		foreach (Text t in lancheName)
			t.text = resultName;
	}


	string GetTextFromList (string[] nameList)
	{
		// Unity's integer Range excludes the upper bound, so a four-name pool yields indices 0 to
		// 3.
		int randomIndex = UnityEngine.Random.Range (0, nameList.Length);
		return nameList [randomIndex];
	}

	void OnAnimationCompleted ()
	{
		Destroy(gameObject);
	}
}
