/*
 * Counts seesaw globules inside this trigger into the seesaw's GlobulesInCorrectPos. A globule
 * that enters is calmed and the giggle sound is stopped. A globule that leaves is frightened and
 * the giggle is played.
 */
using UnityEngine;

public class SeesawGlobuleTriggerBehaviour : MonoBehaviour
{
    private const string GLOBULE_TAG = "SeesawGlobule";
    public PuzzleSeesawBehaviour seesaw;

	// Use this for initialization
	void Start () {
        scream = Resources.Load<AudioClip>("SoundEffects/WhiteCell/Giggle");

    }

    private AudioClip scream;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(GLOBULE_TAG))
        {
            SeesawGlobuleBehaviour globule = collision.GetComponent<SeesawGlobuleBehaviour>();
            if (globule != null)
            {
                AudioController.Instance.StopSound(scream);
                globule.SetNormal();
            }
            // The count changes on the tag alone, even without a SeesawGlobuleBehaviour. Each
            // change goes through the seesaw's setter, which notifies the sector.
            seesaw.GlobulesInCorrectPos++;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag(GLOBULE_TAG))
        {
            SeesawGlobuleBehaviour globule = collision.GetComponent<SeesawGlobuleBehaviour>();
            if (globule != null)
            {
                AudioController.Instance.Play(scream, AudioController.SoundType.SoundEffect2D, 0.03f, true, false, 0, 1);
                globule.SetFear();
            }
            seesaw.GlobulesInCorrectPos--;
        }
    }
}
