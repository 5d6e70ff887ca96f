/*
 * Scrolls a renderer's texture by tweening the offset of its own material copy toward
 * m_OffsetTarget over m_LoopDuration. The tween runs linearly and restarts from the start
 * endlessly.
 */
using UnityEngine;
using DG.Tweening;

public class TextureOffsetter : MonoBehaviour 
{
    [SerializeField] protected MeshRenderer m_TextureRenderer = null;
    [SerializeField] protected Vector2 m_OffsetTarget = Vector2.zero;
    [SerializeField] protected float m_LoopDuration = 0.0f;
    
    private Tweener m_Tweener = null;
    private Material m_MaterialCopy = null;
    
    public void Init()
    {
        // Copies sharedMaterial so offset changes stay on this renderer; CleanUp destroys the
        // copy.
        m_MaterialCopy = new Material(m_TextureRenderer.sharedMaterial);
        m_MaterialCopy.name += "(Clone)";
        m_TextureRenderer.material = m_MaterialCopy;
    }
    
    public void StartMovement()
    {
        if(m_MaterialCopy == null)
        {
            Init ();
        }
        
        m_Tweener = m_MaterialCopy.DOOffset(m_OffsetTarget, m_LoopDuration).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
    }
    
    public void StopMovement()
    {
        if(m_Tweener != null)
        {
            m_Tweener.Kill (true);
        }
    }
    
    public void CleanUp()
    {
        if(m_Tweener != null)
        {
            // Kill(false) kills the tween without completing it, unlike StopMovement's Kill(true).
            m_Tweener.Kill (false);
        }
        
        if(m_MaterialCopy != null)
        {
            Destroy (m_MaterialCopy);
        }
    }
}
