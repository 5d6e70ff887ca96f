using System;
using Landano.Hardware;
using UnityEngine;

/// <summary>
/// Basic Reposition to resize cam class
/// </summary>
public class RepositionToResizeCam : MonoBehaviour
{
    //TheRepositionToResizeCambehaviour moves the current gameObject to it's correct place 
    //if the camera viewport changes because of a device change or a change to the resolution

    /// <summary>
    /// Controls reposition behavior
    /// </summary>
    public enum eAxis
    {
        /// <summary>
        /// Reposition is X and Y (aspect changes are applied to both X and Y)
        /// </summary>
		X_AND_Y = 0,

        /// <summary>
        /// Reposition is X Only (aspect changes are applied to x only (useful for Portpait vs Landscape)
        /// </summary>
		X_ONLY,

        /// <summary>
        /// Reposition is Y only (aspect changes are applied to y only 
        /// </summary>
		Y_ONLY,
    }

    /// <summary>
    /// The camera that contains this gameObject (This is the same as the gameObject's parent camera in a grandchild situation)
    /// </summary>
    public Camera m_Camera;

    /// <summary>
    ///	Device resolution that we're computing the reposition against
    ///	DefaultSize should be the same as the value defined in 
    ///					Unity Menu -> Edit-> Project Settings-> Player style=width
    /// </summary>
    public Vector2 m_DefaultSize = new Vector2(1024.0f, 768.0f);

    /// <summary>
    /// Reposition axis control
    /// </summary>
    public eAxis m_RepositionAxis = eAxis.X_AND_Y;

    /// <summary>
    /// x adjustment to account for original layout positions
    /// </summary>
    public float m_TweakOffset;

    /// <summary>
    /// If true then rather than springging off the start position based off a re-positon formula we use this objects m_DefaultSize as is
    /// and tween it towards the edge of the camera
    /// </summary>
    public bool m_UseAbsolutePosition = false;

    /// <summary>
    /// Respect the SafeArea and apply those adjustments when computing the move
    /// </summary>
    public bool m_RespectSafeArea = false;

    /// <summary>
    /// Position updated handlers
    /// </summary>
    protected event Action m_PositionUpdated;

    /// <summary>
    /// Position updated events
    /// </summary>
    public event Action PositionUpdated
    {
        // Custom accessors expose the protected backing event, so subclasses can raise it while
        // outside code can only subscribe.
        add { m_PositionUpdated += value; }
        remove { m_PositionUpdated -= value; }
    }

    /// <summary>
    /// Last application safe area x-size percentage
    /// </summary>
    [Obsolete("m_SafeAreaRatioX will be removed in a future release of CameraManager.")]
    protected float m_SafeAreaRatioX = 1;
    /// <summary>
    /// Last application safe area y-size percentage
    /// </summary>
    [Obsolete("m_SafeAreaRatioY will be removed in a future release of CameraManager.")]
    protected float m_SafeAreaRatioY = 1;

    /// <summary>
    /// height of the camera viewport
    /// </summary>
    protected float m_ScreenHeight;

    /// <summary>
    /// width of the camera viewport
    /// </summary>
    protected float m_ScreenWidth;

    /// <summary>
    /// Starting local position of this object, beofr eit is moved by this script
    /// </summary>
    protected Vector3 m_StartPosition;



    private void Awake()
    {
        // Setup must run first, because it captures m_StartPosition, which Reposition offsets
        // from.
        Setup();
        Reposition();
    }

    /// <summary>
    /// compute our new position and update the transform to reflect this
    /// </summary>
    void Update()
    {
       Refresh();
    }

    /// <summary>
    /// Refresh and optionall reposition the current transform
    /// </summary>
    /// <param name="forceReposition">Should a reposition occur even if there were no changes from the last update pass</param>
    public virtual void Refresh(bool forceReposition = false)
    {
        if (m_Camera == null)
        {
            // Setup also recaptures m_StartPosition from the current, possibly already moved,
            // local position.
            Setup();
        }

        //store the original values so we can test against them
        float screenHeight = m_Camera.orthographicSize * 2.0f;
        // Visible world size of the orthographic view. Size 384 at aspect 4:3 gives 768 high by
        // 1024 wide.
        float screenWidth = screenHeight * m_Camera.aspect;

        if (m_RespectSafeArea)
        {
            // The safe area ratio shrinks both dimensions before comparison, so safe-area changes
            // alone also trigger a reposition.
            var ratio = ScreenSafeArea.NormalizedSymmetricSize;
            m_SafeAreaRatioX = ratio.x;
            m_SafeAreaRatioY = ratio.y;
            screenHeight = screenHeight * ratio.y;
            screenWidth = screenWidth * ratio.x;
        }


        // Exact float comparison. The stored size is updated only when ShouldReposition agrees, so
        // a refused change is checked again on every Update.
        if (forceReposition || screenHeight != m_ScreenHeight || screenWidth != m_ScreenWidth)
        {
            if (ShouldReposition())
            {
                m_ScreenHeight = screenHeight;
                m_ScreenWidth = screenWidth;
                Reposition();
            }
        }
    }

    protected virtual void Setup()
    {
        if (m_Camera == null)
        {
            // Falls back to the GUI camera. The math assumes an orthographic camera.
            m_Camera = CameraManager.Instance.GUICamera;
        }

        m_ScreenHeight = m_Camera.orthographicSize * 2.0f;
        m_ScreenWidth = m_ScreenHeight * m_Camera.aspect;
        m_StartPosition = transform.localPosition;
    }

    /// <summary>
    /// Delegate to allow user code to cancel the repositioning step
    /// </summary>
    /// <returns>true to reposition, false to skip</returns>
    protected virtual bool ShouldReposition() 
    {
        return true;
    }

    /// <summary>
    /// Run the repositioning algorithm using current screen dimensions
    /// </summary>
    protected void Reposition()
    {
        Reposition(m_ScreenWidth, m_ScreenHeight);
    }

    /// <summary>
    /// Run the repositioning algorithm using specific screen dimensions
    /// </summary>
    /// <param name="screenWidth">viewport width</param>
    /// <param name="screenHeight">viewport height</param>
   	protected void Reposition(float screenWidth, float screenHeight)
    {
        //apply this position of this object, compute any needed extra positioning offset based on the new aspect (displayWidth/displayHeight)/(ScreenWidth/ScreenHeight)
        transform.localPosition = GetNewPosition( screenWidth, screenHeight );

        //Position Updated
        if (m_PositionUpdated != null)
            m_PositionUpdated();
    }

	/// <summary>
	/// compute the new local position for the given screen dimensions
	/// </summary>
	protected virtual Vector3 GetNewPosition(float screenWidth, float screenHeight )
	{
        Vector3 darkSideOfMoon = Vector3.zero;

        if ( m_UseAbsolutePosition )
		{

            if (m_RepositionAxis != eAxis.Y_ONLY)
            {
                // Moves by half the extra width toward the edge the object started on. Screen 1365
                // and default 1024 give 170.5, negated when start x is negative. A start x of
                // exactly 0 goes right.
                darkSideOfMoon.x = ( (screenWidth) - m_DefaultSize.x ) / 2.0f;

                //if we started on hte left then we are fliping the sign here to flip us to that side
                if (m_StartPosition.x < 0f )
                    darkSideOfMoon.x *= -1;


            }

            if (m_RepositionAxis != eAxis.X_ONLY)
            {
                darkSideOfMoon.y = ( (screenHeight) - m_DefaultSize.y ) / 2.0f;

                //if we started on hte bottom we are fliping the sign here to flip us to that side
                if (m_StartPosition.y < 0f)
                    darkSideOfMoon.y *= -1;
            }
        }
        else
        { 
            // Scales the start position by the size ratio. Width 1365 over 1024 is about 1.333, so
            // start x 300 with no tweak gains 100 and lands at 400.
            float ratioScaleX = (screenWidth / m_DefaultSize.x);
            float ratioScaleY = (screenHeight / m_DefaultSize.y);

            if (m_RepositionAxis != eAxis.Y_ONLY) 
            {
                darkSideOfMoon.x = (m_StartPosition.x + m_TweakOffset) * (ratioScaleX - 1.0f);
            }

            if (m_RepositionAxis != eAxis.X_ONLY) 
            {
                // The same m_TweakOffset is added on both axes.
                darkSideOfMoon.y = (m_StartPosition.y + m_TweakOffset) * (ratioScaleY - 1.0f);
            }
        }

        //do the move
        return  m_StartPosition + darkSideOfMoon;

    }

    #region Debug
    /// <summary>
    /// Forces a camera refresh which results in a position update
    /// </summary>
    [ContextMenu("Force Refresh")]
#pragma warning disable 0628
    void ForceRefresh()
#pragma warning restore 0628
    {
        // Bypasses the size-change test, but ShouldReposition can still cancel.
        Refresh(true);
    }
    #endregion

}

/// <summary>
/// legacy, do not use
/// </summary>
[Obsolete("This script should no longer be used. Use RepositionToResizeCam instead!")]
public class RepositionToResolution : MonoBehaviour 
{
	/// <summary>
	///	Device resolution that we're computing the reposition against
	///	m_DefaultSize should be the same as the value defined in 
	///					Unity Menu -> Edit-> Project Settings-> Player style=width
	/// </summary>
	public Vector2 m_DefaultSize = new Vector2(1024.0f, 768.0f);

	//x adjustment to account for original layout positions
	public float m_TweakOffset;

	float m_ScreenHeight;
	float m_ScreenWidth;

	Vector3 m_StartPosition;

	// Use this for initialization
	void Awake() 
	{
		m_ScreenHeight = CameraManager.Instance.GUICamera.orthographicSize * 2.0f;
		m_ScreenWidth = m_ScreenHeight * CameraManager.Instance.GUICamera.aspect;
		m_StartPosition = transform.localPosition;

		Reposition();
	}

	/// <summary>
	/// Reposition this object
	/// </summary>
	void Reposition()
	{
		// Ratios here are default over screen, the inverse of RepositionToResizeCam, and only one
		// axis moves. A 1365×768 screen gives 0.75 and 1, so x is scaled by about 1.333. Equal
		// ratios leave the object in place.
		float ratioScaleX = (m_DefaultSize.x / m_ScreenWidth);
        float ratioScaleY = (m_DefaultSize.y / m_ScreenHeight);
        float ratioAdjustment = 1f;
		
		Vector3 darkSideOfMoon = Vector3.zero;
		if(ratioScaleY > ratioScaleX)
        {
			ratioAdjustment = ratioScaleY / ratioScaleX;
			
			darkSideOfMoon.x = (m_StartPosition.x + m_TweakOffset) * (ratioAdjustment - 1.0f);
            
        } else {
            
            ratioAdjustment = ratioScaleX / ratioScaleY;
            darkSideOfMoon.y = (m_StartPosition.y + m_TweakOffset) * (ratioAdjustment - 1.0f);
		}
		
		transform.localPosition = m_StartPosition + darkSideOfMoon;
	}
}
