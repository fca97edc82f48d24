/*
 * Turns the character to face the direction of the Horizontal input and passes the size of that
 * input to the Animator's Forward parameter every frame.
 */
using UnityEngine;
public class CharacterMotion : MonoBehaviour
{
    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        float scale = Input.GetAxis("Horizontal");

        //PEGA A ROTAÇÃO E VIRA O PERSONAGEM
        Vector3 newRotation = transform.localEulerAngles;

        // A zero axis matches neither branch, so the character keeps facing the way it last faced.
        if (scale < 0)
        {
            newRotation.y = 180;
        }
        else if (scale > 0)
        {
            newRotation.y = 0;
        }

        transform.localRotation = Quaternion.Euler(newRotation);

        //MOVIMENTO DO PERSONAGEM
        animator.SetFloat("Forward", Mathf.Abs(scale));
    }
}
