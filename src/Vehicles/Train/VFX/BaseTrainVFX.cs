using UnityEngine;

/// <summary>
/// Base abstraction of train VFX.
/// </summary>
public abstract class BaseTrainVFX : MonoBehaviour 
{
	/// <summary>
	/// The train visual controller.
	/// </summary>
	protected TrainVisual m_TrainVisual;

	/// <summary>
	/// The train controller.
	/// </summary>
	protected TrainController m_TrainController;

	/// <summary>
	/// Is the VFX active.
	/// </summary>
	protected bool m_IsActive;

	/// <summary>
	/// Is this VFX paused.
	/// </summary>
	protected bool m_IsPaused;
	
	/// <summary>
    /// Determines if this VFX is active.
    /// </summary>
	public bool IsActive
	{
		get
		{
			return m_IsActive;
		}
	}

	#region MonoBehaviour Functions
	/// <summary>
	/// Called every frame.
	/// </summary>
	protected virtual void Update()
	{}
	#endregion
	
	/// <summary>
	/// Initializes this VFX.
	/// </summary>
	/// <param name="trainVisual">The train visuals.</param>
	/// <param name="trainController">The controller.</param>
	public virtual void Init(TrainVisual trainVisual, TrainController trainController = null)
	{
		m_TrainVisual = trainVisual;
		// trainController may be null (it is the default). Subclasses must check it before use, as
		// FireBoostVFX does.
		m_TrainController = trainController;
	}

	/// <summary>
	/// Sets the initial position of this VFX.
	/// </summary>
	public virtual void InitPosition()
	{}
	
	/// <summary>
	/// Cleans up this VFX.
	/// </summary>
	public virtual void CleanUp()
	{
		// References are dropped, so Init must run again before this VFX is reused.
		m_IsActive = false;
		
		m_TrainVisual = null;
		m_TrainController = null;
	}

	/// <summary>
	/// Starts this VFX.
	/// </summary>
	/// <param name="duration">The duration.</param>
	public virtual void StartVFX(float duration)
	{
		// The base class only sets the flag and ignores duration. Subclasses handle timing.
		m_IsActive = true;
	}
	
	/// <summary>
	/// Stops this VFX.
	/// </summary>
	public virtual void StopVFX()
	{
		m_IsActive = false;
	}

	/// <summary>
	/// Resets this VFX.
	/// </summary>
	public virtual void Reset()
	{
		// Unlike StopVFX, this also clears the paused flag.
		m_IsActive = false;
		m_IsPaused = false;
	}
	
	/// <summary>
	/// Pauses this VFX.
	/// </summary>
	public virtual void PauseVFX()
	{
		m_IsPaused = true;
	}
	
	/// <summary>
	/// Resumes this VFX.
	/// </summary>
	public virtual void ResumeVFX()
	{
		m_IsPaused = false;
	}
}
