using UnityEngine;

public class HeathBehaviour : MonoBehaviour {

	public GameObject[] lifeBar;
	public BigGController m_bigGController;
	/// <summary>
	/// Counts sectors lost so far, not lives left.
	/// </summary>
	private int m_sectorsDestroyed;

	public void Start(){
		// Plain assignment, not +=, so this replaces any other handler on OnSectorDestroyed.
		m_bigGController.OnSectorDestroyed = OnSectorDestroyed;
	}

	void OnSectorDestroyed ()
	{
		print ("Setor destrouido!!");
		m_sectorsDestroyed++;

		// Hides the first m_sectorsDestroyed icons. It throws once m_sectorsDestroyed is larger than
		// lifeBar.Length.
		for (int i = 0; i < m_sectorsDestroyed; i++) {
			lifeBar [i].SetActive (false);
		}
	}

}
