/*
 * Runs the boss's meal cycle: each item from a list built for the player count is announced, then
 * eaten or drunk for up to its Duration, then followed by a cooldown before the next item. Eat
 * picks the next item in turn, fires lancheArrive so the sprite controller spawns the intro, and
 * takes a snapshot of the live sectors it will hit. The intro's end calls
 * OnIntroAnimationCompleted, which enters BeforeDamage, and the sprite controller's
 * onStartedEating runs DoSectorDamage, which enters Eating or Drinking. Update drives the rest
 * from m_state, and the one timer m_time is shared by BeforeDamage, Eating, Drinking and
 * WaitingFood.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class BigGController : MonoBehaviour {

	/// <summary>
	/// Starts as BigG_Incoming, the enum default, so no handler runs until StartGame; Dead is
	/// entered only through OnDeathAnimationEnds.
	/// </summary>
	private enum BigGState {
		BigG_Incoming,
		BigG_WaitingFood,
		BigG_BeforeDamage,
		BigG_Eating,
		BigG_Drinking,
		BigG_Dying,
		BigG_Dead
	}

	/// <summary>
	/// Refri and SuperFreezeRefri take the drink path (drink animations, Drinking state, refri
	/// sprite); every other value takes the food path.
	/// </summary>
	public enum FatStuffsType {
		lanche1,
		lanche2,
		lanche3,
		lanche4,
		Refri,
		SuperFreezeRefri,
		SuperSizeLanche
	}

	/// <summary>
	/// One menu entry: DamagedSectos is matched against each sector's sectorIndex, Duration caps
	/// the eating phase in seconds, and BlockChance and BarrierToActivate are passed to the fat
	/// wall controller when the item is eaten.
	/// </summary>
	public class FatStuff {

		public FatStuffsType Type { get; set; }

		public float Duration { get; set; }

		public int[] DamagedSectos { get; set; }

		public int BlockChance { get; set; }

		public int [] BarrierToActivate { get; set; }

	}

	/// <summary>
	/// Invoked by Eat with the chosen item; the sprite controller assigns it in its Start, and
	/// while it is null no intro is spawned.
	/// </summary>
	public System.Action<FatStuff> lancheArrive;
	public Action onWaveStart;

	public Animator animator;

	public List<FatStuff> fatStuffs;
	/// <summary>
	/// Seconds counted in WaitingFood, after the targeted sectors have no puzzles running, before
	/// the next Eat.
	/// </summary>
	private float m_coolDown = 3f;
    /// <summary>
    /// It keeps counting through BeforeDamage, so time spent there counts toward the item's
    /// Duration; ProcessFood and HandleWaitingFood reset it to zero when they move on.
    /// </summary>
    private float m_time;

	public GameController controller;

	private List<SectorBehaviour> m_sectors;

	[SerializeField]
	private int life = 3;

	/// <summary>
	/// Incremented once per Eat and passed to controller.GameOver.
	/// </summary>
	public int numOfLanches;

	/// <summary>
	/// Animator trigger and parameter names used by several methods.
	/// </summary>
	private readonly string FOOD_ARRIVE = "FoodArrive";
	private readonly string DRIN_ARRIVE = "DrinkArrive";
	private readonly string LIFE = "Life";
	private readonly string STOP_EATING = "StopEating";

	public Animator heartAnimator;
	private BigGState m_state;

	/// <summary>
	/// Index into fatStuffs of the current item, set by SelectNextFood and read by every handler
	/// until the next Eat.
	/// </summary>
	private int m_selectedID;

	public FatWallsController fatWallController;
	public CameraShakeBehaviour cameraShake;

	public LanchesSpritesController spriteController;
	/// <summary>
	/// Fixed when Eat runs; a sector that dies afterwards stays in this list.
	/// </summary>
	private IEnumerable<SectorBehaviour> m_sectosToDoDamage;

	/// <summary>
	/// Counts targeted sectors whose puzzles are still running; ProcessFood ends the meal early
	/// once this reaches zero.
	/// </summary>
	public int NumOfPuzzlesRunning {
		get {
			return m_sectosToDoDamage.Count (x => x.ArePuzzlesRunning);
		}
	}

	private AudioClip munch;
	private AudioClip drink1;
	private AudioClip drink2;

	public void Start(){
		numOfLanches = 0;
		// Only sectors present in the scene at startup get the death handler below.
		m_sectors = FindObjectsOfType<SectorBehaviour>().ToList();
		// Sector damage therefore happens when the sprite controller reports eating, not when Eat
		// chooses the item.
		spriteController.onStartedEating = DoSectorDamage;

		for (int i = 0; i < m_sectors.Count; i++) {
			// Life drops first, so the Dying check and OnTakeDamage see the new value;
			// OnSectorDestroyed, which HeathBehaviour assigns, is raised last.
			m_sectors [i].callback_OnDie += (List<IPuzzle> list, AlarmBehaviour alarm) => {
				life--;

				if(life <= 0){
					m_state = BigGState.BigG_Dying;
				}

				OnTakeDamage();

                if (OnSectorDestroyed != null)
                {
                    OnSectorDestroyed.Invoke();
                }
			};
		}

		// The list is rebuilt and the progression reset, so the first Eat picks index 0.
		CreateAllFatStuffs ();
		m_fatStuffProgression = 0;

		// The Play methods start these clips and StopEatingSoundEffects stops them.
		munch = Resources.Load<AudioClip> ("SoundEffects/Eating/Munch"); 
		drink1 = Resources.Load<AudioClip> ("SoundEffects/Eating/Drink1"); 
		drink2 = Resources.Load<AudioClip> ("SoundEffects/Eating/Drink2"); 
	}

	void CreateAllFatStuffs ()
	{
		fatStuffs = new List<FatStuff> ();
		
		// The run depends on player count. Any other count leaves the list empty, and
		// SelectNextFood would then pick index 0 of an empty list.
		switch(GameManager.instance.numOfPlayers){
		case 1:
			fatStuffs.Add (new FatStuff (){ BlockChance = 05, DamagedSectos = new int[]{ 1, 3 }, Duration = 25f, Type = FatStuffsType.lanche1 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 20, DamagedSectos = new int[]{ 1, 6 }, Duration = 30f, Type = FatStuffsType.lanche2 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 30, DamagedSectos = new int[]{ 1, 2 }, Duration = 30f, Type = FatStuffsType.lanche3 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 50, DamagedSectos = new int[]{ 1, 2,6}, Duration = 30f, Type = FatStuffsType.lanche4 });

			fatStuffs.Add (new FatStuff (){ BlockChance = 10, DamagedSectos = new int[]{ 1, 5}, Duration = 20f, Type = FatStuffsType.Refri });
			fatStuffs.Add (new FatStuff (){ BlockChance = 20, DamagedSectos = new int[]{ 1, 2, 4,6}, Duration = 20f, Type = FatStuffsType.SuperFreezeRefri });

			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.SuperSizeLanche });
			break;
		// Two players get 16 entries: after the first eight, seven entries hit sectors 1 through 6
		// at BlockChance 70, and the final SuperSizeLanche uses 100.
		case 2:
			fatStuffs.Add (new FatStuff (){ BlockChance = 05, DamagedSectos = new int[]{ 1, 3, 6}, Duration = 25f, Type = FatStuffsType.lanche1 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 20, DamagedSectos = new int[]{ 1, 2, 6}, Duration = 30f, Type = FatStuffsType.lanche2 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 30, DamagedSectos = new int[]{ 1, 3, 4 }, Duration = 30f, Type = FatStuffsType.lanche3 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 30, DamagedSectos = new int[]{ 1, 3, 4, 5}, Duration = 30f, Type = FatStuffsType.lanche3 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 50, DamagedSectos = new int[]{ 1, 2 ,4, 6}, Duration = 30f, Type = FatStuffsType.lanche4 });

			fatStuffs.Add (new FatStuff (){ BlockChance = 10, DamagedSectos = new int[]{ 1, 2, 5, 3}, Duration = 20f, Type = FatStuffsType.Refri });
			fatStuffs.Add (new FatStuff (){ BlockChance = 20, DamagedSectos = new int[]{ 1, 2, 3, 4, 5}, Duration = 20f, Type = FatStuffsType.SuperFreezeRefri });

			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.SuperSizeLanche });


			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.lanche3 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.SuperFreezeRefri });
			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.lanche3 });

			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.lanche4 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.Refri });
			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.lanche2 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 70, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.Refri });

			fatStuffs.Add (new FatStuff (){ BlockChance = 100, DamagedSectos = new int[]{ 1, 2, 3, 4,5,6}, Duration = 50f, Type = FatStuffsType.SuperSizeLanche });

			break;
		case 3:
			fatStuffs.Add (new FatStuff (){ BlockChance = 0, DamagedSectos = new int[]{ 1, 3, 6}, Duration = 25f, Type = FatStuffsType.lanche1 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 100, DamagedSectos = new int[]{ 1, 3, 6}, Duration = 30f, Type = FatStuffsType.lanche2 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 0, DamagedSectos = new int[]{ 1, 2,3,4}, Duration = 30f, Type = FatStuffsType.lanche3 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 10, DamagedSectos = new int[]{ 1, 2, 3, 6}, Duration = 30f, Type = FatStuffsType.lanche4 });

			fatStuffs.Add (new FatStuff (){ BlockChance = 50, DamagedSectos = new int[]{ 1, 2, 4}, Duration = 20f, Type = FatStuffsType.Refri });
			fatStuffs.Add (new FatStuff (){ BlockChance = 20, DamagedSectos = new int[]{ 1, 2, 3, 4}, Duration = 20f, Type = FatStuffsType.SuperFreezeRefri });

			fatStuffs.Add (new FatStuff (){ BlockChance = 100, DamagedSectos = new int[]{ 1, 2,5}, Duration = 50f, Type = FatStuffsType.SuperSizeLanche });
			break;
		case 4:
			fatStuffs.Add (new FatStuff (){ BlockChance = 100, DamagedSectos = new int[]{ 1, 2,3}, Duration = 25f, Type = FatStuffsType.lanche1 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 100, DamagedSectos = new int[]{ 1, 3,6}, Duration = 30f, Type = FatStuffsType.lanche2 });
			fatStuffs.Add (new FatStuff (){ BlockChance = 00, DamagedSectos = new int[]{ 1, 2,3,4}, Duration = 30f, Type = FatStuffsType.lanche3 });

			fatStuffs.Add (new FatStuff (){ BlockChance = 00, DamagedSectos = new int[]{ 1, 5}, Duration = 30f, Type = FatStuffsType.lanche4 });

			fatStuffs.Add (new FatStuff (){ BlockChance = 100, DamagedSectos = new int[]{ 1, 5}, Duration = 20f, Type = FatStuffsType.Refri });
			fatStuffs.Add (new FatStuff (){ BlockChance = 100, DamagedSectos = new int[]{ 1, 2,5}, Duration = 20f, Type = FatStuffsType.SuperFreezeRefri });

			fatStuffs.Add (new FatStuff (){ BlockChance = 00, DamagedSectos = new int[]{ 1, 2,3,4,5}, Duration = 50f, Type = FatStuffsType.SuperSizeLanche });

			fatStuffs.Add (new FatStuff (){ BlockChance = 00, DamagedSectos = new int[]{ 1, 2,3,4,5,6}, Duration = 50f, Type = FatStuffsType.SuperSizeLanche });
			fatStuffs.Add (new FatStuff (){ BlockChance = 100, DamagedSectos = new int[]{ 1, 2,3,4,5,6}, Duration = 50f, Type = FatStuffsType.SuperSizeLanche });


			break;
		}
	}

	/// <summary>
	/// After this, Update calls GameOver every frame.
	/// </summary>
	public void OnDeathAnimationEnds(){
		m_state = BigGState.BigG_Dead;
	}

	public void Update(){
		// Set before the state switch, so the animators follow life in every state.
		animator.SetInteger (LIFE, life);
		heartAnimator.SetInteger (LIFE, life);

		switch(m_state){

		case BigGState.BigG_Incoming:
			break;
		case BigGState.BigG_WaitingFood:
			HandleWaitingFood ();
			break;
		case BigGState.BigG_BeforeDamage:
			// Only counts here; the move to Eating or Drinking comes from DoSectorDamage, not from
			// a timeout.
			m_time += Time.deltaTime;
			break;
		case BigGState.BigG_Eating:
			HandleEatingFood ();
			break;
		case BigGState.BigG_Drinking:
			HandleDrinking ();
			break;
		case BigGState.BigG_Dying:
			HandleDying ();
			break;
		case BigGState.BigG_Dead:
			HandleDead ();
			break;
		}
	}

	/// <summary>
	/// Eat does not change m_state, so the state stays Incoming until the intro calls
	/// OnIntroAnimationCompleted.
	/// </summary>
	public void StartGame()
	{
		if (m_state == BigGState.BigG_Incoming) {
			Eat ();
		}
	}

	/// <summary>
	/// Chooses the return animation for what the boss holds: burger types, drinks, or the waiting
	/// pose; in BeforeDamage, Dying or Dead no trigger is set.
	/// </summary>
	public void OnTakeDamageEnds(){
		if (m_state == BigGState.BigG_Drinking || m_state == BigGState.BigG_Eating) {
			switch(fatStuffs[m_selectedID].Type){
			case FatStuffsType.lanche1:
			case FatStuffsType.lanche2:
			case FatStuffsType.lanche3:
			case FatStuffsType.lanche4:
			case FatStuffsType.SuperSizeLanche:
				animator.SetTrigger ("ReturnLanche");
				break;
			case FatStuffsType.Refri:
			case FatStuffsType.SuperFreezeRefri:
				animator.SetTrigger ("ReturnBebida");
				break;
			}
		} else if(m_state == BigGState.BigG_WaitingFood){
			animator.SetTrigger ("ReturnWaiting");
		}
	}

	public Action OnSectorDestroyed;

	/// <summary>
	/// Runs after life is lowered, so on the fatal hit the state is already Dying and no trigger is
	/// set.
	/// </summary>
	private void OnTakeDamage(){
		if (m_state == BigGState.BigG_Drinking || m_state == BigGState.BigG_Eating) {
			switch(fatStuffs[m_selectedID].Type){
			case FatStuffsType.lanche1:
			case FatStuffsType.lanche2:
			case FatStuffsType.lanche3:
			case FatStuffsType.lanche4:
			case FatStuffsType.SuperSizeLanche:
				animator.SetTrigger ("TakeDamageBurger");
				break;
			case FatStuffsType.Refri:
			case FatStuffsType.SuperFreezeRefri:
				animator.SetTrigger ("TakeDamageRefri");
				break;
			}
		} else if(m_state == BigGState.BigG_WaitingFood){
			animator.SetTrigger ("TakeDamageWaiting");
		}
	}

	void ChangeBackgroundMusic ()
	{
		switch (life) {
		case 3:
			break;
		case 2:
			break;
		case 1:
			break;
		default:
			break;
		}
	}

	void HandleDying ()
	{
		// Called every frame while in Dying, so BigGDying is called repeatedly until the state
		// changes.
		controller.BigGDying ();
	}

	void HandleDead ()
	{
		controller.GameOver (numOfLanches);
	}

	void HandleDrinking ()
	{
		ProcessFood ();
	}

	void HandleEatingFood ()
	{
		ProcessFood ();
	}

	/// <summary>
	/// ResetTrigger clears any StopEating trigger still pending before the arrive trigger is set.
	/// </summary>
	public void OnIntroAnimationCompleted(){
		animator.ResetTrigger (STOP_EATING);
		if (fatStuffs [m_selectedID].Type != FatStuffsType.Refri && fatStuffs [m_selectedID].Type != FatStuffsType.SuperFreezeRefri) {
			animator.SetTrigger (FOOD_ARRIVE);
		} else {
			animator.SetTrigger (DRIN_ARRIVE);
		}

		m_state = BigGState.BigG_BeforeDamage;
	}

	void ProcessFood ()
	{
		m_time += Time.deltaTime;
		// Example: a 30 s lanche2 with 2 s spent in BeforeDamage stops after about 28 s of eating,
		// or earlier once no targeted puzzle is running.
		if ( m_time > fatStuffs [m_selectedID].Duration || NumOfPuzzlesRunning <= 0) { 
			m_time = 0;
			animator.SetTrigger (STOP_EATING);
			StopEatingSoundEffects ();

			m_state = BigGState.BigG_WaitingFood;
		}
	}

	void StopEatingSoundEffects ()
	{
		AudioController.Instance.StopSound (drink2);
		AudioController.Instance.StopSound (drink1);
		AudioController.Instance.StopSound (munch);
	}

	void Eat ()
	{
		SelectNextFood ();

		// The SuperSizeLanche cue plays only when a listener exists.
		if (lancheArrive != null) {
			lancheArrive (fatStuffs [m_selectedID]);
			if (fatStuffs [m_selectedID].Type == FatStuffsType.SuperSizeLanche) {
				AudioController.Instance.Play ("SoundEffects/Burger/Woop2", AudioController.SoundType.SoundEffect2D, 0.2f, false, false, 0f, 1f);
			}
		}

		// Must follow SelectNextFood, since it reads the item at m_selectedID.
		GetSectorsToDamage ();

		numOfLanches++;

		if (onWaveStart != null) {
			onWaveStart.InvokeAllList ();
		}
	}

	void HandleWaitingFood ()
	{
		StopEatingSoundEffects ();
		// No cooldown counts while any targeted sector still has puzzles running; before the first
		// Eat the list is null and this check is skipped.
		if (m_sectosToDoDamage != null)
		if (m_sectosToDoDamage.Any (x => x.ArePuzzlesRunning)) {
			return;
		}

		// After Eat the state stays WaitingFood until the intro calls OnIntroAnimationCompleted.
		m_time += Time.deltaTime;
		if (m_time > m_coolDown) {
			m_time = 0;
			Eat ();
		}
	}

	/// <summary>
	/// Index of the next item to serve; it wraps, so the list repeats.
	/// </summary>
	int m_fatStuffProgression;

	void SelectNextFood ()
	{
		// Post-increment: with 7 entries, a pick at 6 sets m_selectedID to 6 and the progression
		// to 7, which wraps to 0.
		m_selectedID = m_fatStuffProgression++;

		if (m_fatStuffProgression >= fatStuffs.Count) {
			m_fatStuffProgression = 0;
		}
	}

	void GetSectorsToDamage ()
	{
		List<SectorBehaviour> listOfSectors = new List<SectorBehaviour> ();

		FatStuff fatStuff = fatStuffs [m_selectedID];

		foreach (SectorBehaviour s in m_sectors) {
			// Example: single-player lanche1 lists sectors 1 and 3; if sector 3 is already dead,
			// only sector 1 is targeted.
			if (s.IsAlive && fatStuff.DamagedSectos.Contains (s.sectorIndex)) {
				listOfSectors.Add (s);
			}
		}

		m_sectosToDoDamage = listOfSectors;
	}

	void DoSectorDamage ()
	{
		// Damage goes to the snapshot taken in Eat.
		foreach (SectorBehaviour s in m_sectosToDoDamage) {
			s.OnFoodEaten ();
		}

		fatWallController.OnFoodEaten (fatStuffs [m_selectedID].BlockChance, fatStuffs[m_selectedID].BarrierToActivate);

		// A sector that fell while the meal arrived may have started the death, which eating must not undo.
		if (m_state == BigGState.BigG_Dying) {
			return;
		}

		if (fatStuffs [m_selectedID].Type != FatStuffsType.Refri && fatStuffs [m_selectedID].Type != FatStuffsType.SuperFreezeRefri) {
			m_state = BigGState.BigG_Eating;
		} else {
			m_state = BigGState.BigG_Drinking;
		}

	}

	/// <summary>
	/// Munch plays at volume 0.5 and both drinks at 0.1.
	/// </summary>
	void PlayMunchSound ()
	{
		AudioController.Instance.Play (munch, AudioController.SoundType.SoundEffect2D, 0.5f, false, false, 0f, 1f);
	}

	void PlayDrinkSound1 ()
	{
		AudioController.Instance.Play (drink1, AudioController.SoundType.SoundEffect2D, 0.1f, false, false, 0f, 1f);
	}

	void PlayDrinkSound2 ()
	{
		AudioController.Instance.Play (drink2, AudioController.SoundType.SoundEffect2D, 0.1f, false, false, 0f, 1f);
	}
}
