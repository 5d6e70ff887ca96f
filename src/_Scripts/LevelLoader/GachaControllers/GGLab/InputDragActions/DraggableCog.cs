/*
 * Drives a cog piece that follows the finger across the screen and reports each touch as a press,
 * a move start, a release after dragging, or a plain tap through four events. Init must run first:
 * it registers the touch component, switches on the sparks and light ray, and starts the light ray
 * spinning forever. The touch callbacks share m_IsCogDragged to tell a drag from a tap, and they
 * hide the effects while the cog is held. OnDestroy unregisters the touch component and kills the
 * spin tween.
 */
using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// A cog piece the user can drag to a new position to insert
/// </summary>
public class DraggableCog : MonoBehaviour, ITouchable
{
    /// <summary>
    /// Seconds for one full turn of the light ray, so with linear ease it turns at a steady 18
    /// degrees per second.
    /// </summary>
    protected const float ROTATION_DURATION = 20f;
    protected static readonly Vector3 FULL_Z_ROTATION = new Vector3(0f, 0f, 360f);

    /// <summary>
    /// Each add accessor removes the handler before adding it, so subscribing the same delegate
    /// twice still leaves one copy.
    /// </summary>
    public event Action<DraggableCog> OnCogReleased
    {
        add
        {
            m_OnCogReleased -= value;
            m_OnCogReleased += value;
        }
        remove
        {
            m_OnCogReleased -= value;
        }
    }

    public event Action<DraggableCog> OnCogPressed
    {
        add
        {
            m_OnCogPressed -= value;
            m_OnCogPressed += value;
        }
        remove
        {
            m_OnCogPressed -= value;
        }
    }

    public event Action<DraggableCog> OnCogMoveBegan
    {
        add
        {
            m_OnCogMoveBegan -= value;
            m_OnCogMoveBegan += value;
        }
        remove
        {
            m_OnCogMoveBegan -= value;
        }
    }

    public event Action<DraggableCog> OnCogTapped
    {
        add
        {
            m_OnCogTapped -= value;
            m_OnCogTapped += value;
        }
        remove
        {
            m_OnCogTapped -= value;
        }
    }

    [SerializeField]
    protected ParticleSystem m_SparkParticleSystem = null;
    [SerializeField]
    protected Transform m_WhiteRayOfLight = null;
    [SerializeField]
    protected Transform m_VisualContainer = null;

    protected TouchableComponent m_TouchableComponent;
    protected Action<DraggableCog> m_OnCogReleased;
    protected Action<DraggableCog> m_OnCogPressed;
    protected Action<DraggableCog> m_OnCogMoveBegan;
    protected Action<DraggableCog> m_OnCogTapped;
    protected Tweener m_RotationTweener;

    /// <summary>
    /// Set by the first OnTouchMoved of a touch and read by OnTouchEnded to choose between the
    /// released and tapped events.
    /// </summary>
    protected bool m_IsCogDragged = false;

    public Transform VisualContainer
    {
        get
        {
            return m_VisualContainer;
        }
    }

    private void OnDestroy()
    {
        // Unregistering first stops touch callbacks from reaching this object while it is being
        // torn down.
        UnregisterTouchComponent();
        m_OnCogPressed = null;
        m_OnCogReleased = null;
        if (m_RotationTweener != null)
        {
            m_RotationTweener.Kill();
            m_RotationTweener = null;
        }
    }

    public void ToggleEffects(bool active)
    {
        m_WhiteRayOfLight.gameObject.SetActive(active);
        if (active)
        {
            m_SparkParticleSystem.Play();
        }
        else
        {
            m_SparkParticleSystem.Stop();
        }
    }

    public void Init()
    {
        RegisterTouchComponent();
        ToggleEffects(true);

        // LocalAxisAdd adds 360 degrees around local Z on each loop, and SetLoops(-1) repeats it
        // until OnDestroy kills the tween.
        m_RotationTweener = m_WhiteRayOfLight.DORotate(FULL_Z_ROTATION, ROTATION_DURATION, RotateMode.LocalAxisAdd)
            .SetLoops(-1)
            .SetEase(Ease.Linear);
    }

    #region TouchHandler Callbacks
    public bool OnTouchBegan(TouchEvent evt)
    {
        // Pressed fires before the drag flag is cleared, so every touch starts out as a possible
        // tap.
        if (m_OnCogPressed != null)
        {
            m_OnCogPressed(this);
        }
        m_IsCogDragged = false;
        ToggleEffects(false);

        return true; //continue to receive the other events of the touch evt
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        // Only the first move of a touch raises OnCogMoveBegan, because the flag is set right
        // after this check.
        if (!m_IsCogDragged && m_OnCogMoveBegan != null)
        {
            m_OnCogMoveBegan(this);
        }
        m_IsCogDragged = true;
        // Only x and y of the projected point are used, and the cog keeps its own z so it stays at
        // its depth while following the finger.
        Vector3 touchWorldPoint = Camera.main.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0));
        this.transform.position = new Vector3(touchWorldPoint.x, touchWorldPoint.y, transform.position.z);
    }

    public void OnTouchEnded(TouchEvent evt)
    {
        // Exactly one of released or tapped is chosen, based on whether any move happened during
        // this touch, and it fires only if it has subscribers.
        if (m_IsCogDragged && m_OnCogReleased != null)
        {
            m_OnCogReleased(this);
        }
        else if (!m_IsCogDragged && m_OnCogTapped != null)
        {
            m_OnCogTapped(this);
        }
        m_IsCogDragged = false;

        ToggleEffects(true);
    }
    #endregion

    #region Protected Methods
    protected virtual void RegisterTouchComponent()
    {
        // Creates the component for this cog and registers it at priority Interface5, then sets
        // the handler flags.
        m_TouchableComponent = new TouchableComponent(this, true);
        m_TouchableComponent.RegisterTouchComponent(TouchHandler.Priority.Interface5);
        m_TouchableComponent.getTouchHandler().m_swallowsTouches = true;
        m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = false;
        m_TouchableComponent.getTouchHandler().m_CancelPreviousTouches = false;
    }

    protected virtual void UnregisterTouchComponent()
    {
        // The null check covers OnDestroy when Init never ran, and clearing the field makes a
        // second call do nothing.
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }
    #endregion
}
