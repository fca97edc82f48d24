using UnityEngine;
using System;

public class AnimationDelegateBehaviour : MonoBehaviour
{
	/// <summary>
	/// Specifies the number of callbacks expected in this sequence
	/// </summary>
	public int numOfCallbacks;

	[HideInInspector]public Animator animator;
	
	private Action[] m_callbacks; //Do not modify the callbacks, only use them
	
	/// <summary>
	/// Returns all the callback actions attached to this object
	/// </summary>
	/// <value>The callbacks.</value>
	public Action[] callbacks
	{
		get{
			if ( this.m_callbacks == null )
			{
				// The array is sized once, on first access, so later changes to numOfCallbacks
				// never resize it; a negative count throws here.
				this.m_callbacks = new Action[this.numOfCallbacks];
			}
			return this.m_callbacks;
		}
	}
	/// <summary>
	/// Invokes an action given a sequence index
	/// </summary>
	/// <param name="index">Index.</param>
	public void FireEvent( int index )
	{
		// Out-of-range indexes and empty slots are skipped silently, so an animation event may
		// name a slot that no code has filled.
		if ( index >= 0 && index < this.callbacks.Length && this.callbacks[index] != null )
		{
			this.callbacks[index]();
		}
	}

	/// <summary>
	/// The setters rely on this cached animator, so calling them before Awake, or with no Animator
	/// attached, fails.
	/// </summary>
	void Awake()
	{
		//Cachear el animator
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Invokes the anim's SetTrigger() method 
	/// </summary>
	/// <param name="trigger">Trigger.</param>
	public void SetTrigger(string trigger  )
	{
		animator.SetTrigger(trigger);	
	}
	/// <summary>
	/// Invokes the anim's SetTrigger() method 
	/// </summary>
	/// <param name="trigger">Trigger.</param>
	public void SetTrigger(int trigger  )
	{
		// The int overloads take parameter hashes, as from Animator.StringToHash.
		animator.SetTrigger(trigger);	
	}
	/// <summary>
	/// Invokes the anim's SetBool() method 
	/// </summary>
	/// <param name="param">Param.</param>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetBool(string param, bool active  )
	{
		animator.SetBool(param,active);
	}
	/// <summary>
	/// Invokes the anim's SetBool() method 
	/// </summary>
	/// <param name="param">Param.</param>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetBool(int param, bool active  )
	{
		animator.SetBool(param,active);
	}
	/// <summary>
	/// Invokes the anim's SetFloat() method 
	/// </summary>
	/// <param name="param">Param.</param>
	/// <param name="value">Value.</param>
	public void SetFloat(string param, float  value )
	{
		animator.SetFloat(param,value);
	}
	/// <summary>
	/// Invokes the anim's SetFloat() method 
	/// </summary>
	/// <param name="param">Param.</param>
	/// <param name="value">Value.</param>
	public void SetFloat(int param, float value )
	{
		animator.SetFloat(param,value);
	}
}
