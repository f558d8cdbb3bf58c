/*
 * Drives how one grid cell looks by switching child sprite renderers and a star particle system on
 * and off. The lock flag is set through SetUnlocked, and SetState layers drag and merge highlights
 * on top of it, reading that flag at call time, so the lock status should be set before states are
 * applied. Drag callbacks map straight onto states, and SetSortOrder stacks the layers.
 */
using UnityEngine;
using BrataRen.Framework.Services;
using BrataRen.Framework.Pooling;

public class GridCellController : MonoBehaviour
{
    public enum CellState
    {
        Normal,

        MergeHighlighted,

        Highlighted,

        Hidden
    }

    /// <summary>
    /// Only written by SetState; nothing in this class reads it back after the switch.
    /// </summary>
    private CellState cellState = CellState.Normal;

    /// <summary>
    /// Read by SetState on every call, so a later SetUnlocked changes what the next state change
    /// shows.
    /// </summary>
    private bool isUnlocked = false;

    public SpriteRenderer highlightRenderer;

    public SpriteRenderer lockedCellRenderer;
    public SpriteRenderer unlockedCellRenderer;

    public SpriteRenderer mergeHighlight;

    public SpriteRenderer partyHighlight;
    public ParticleSystem partyStarsParticle;

    /// <summary>
    /// Layers sit relative to the given base: for order 5, the cell sprites get 5, both highlights
    /// 6 and the stars 7.
    /// </summary>
    public void SetSortOrder(int order)
    {
        highlightRenderer.sortingOrder = order;
        lockedCellRenderer.sortingOrder = order;
        unlockedCellRenderer.sortingOrder = order;
        mergeHighlight.sortingOrder = order + 1;
        // Party layers are sorted only when both are assigned, so cells without them skip this
        // step.
        if (partyStarsParticle != null && partyHighlight != null)
        {
            partyStarsParticle.GetComponent<Renderer>().sortingOrder = order + 2;
            partyHighlight.GetComponent<Renderer>().sortingOrder = order + 1;
        }
    }

    /// <summary>
    /// A locked cell shows both highlight sprites as well as its locked sprite, while an unlocked
    /// cell hides them.
    /// </summary>
    public void SetUnlocked(bool unlocked, bool triggerFX = true)
    {
        isUnlocked = unlocked;
        unlockedCellRenderer.gameObject.SetActive(isUnlocked);
        lockedCellRenderer.gameObject.SetActive(!isUnlocked);
        highlightRenderer.gameObject.SetActive(!isUnlocked);
        mergeHighlight.gameObject.SetActive(!isUnlocked);
        // The stars are switched off here, so SetAsPartyHouse(true) must be called again after a
        // cell is unlocked.
        if (partyStarsParticle != null)
            partyStarsParticle.gameObject.SetActive(false);

        if(triggerFX)
        {
            // The effect comes from the pool under this key and is placed at the cell's world
            // position.
            GameObject fxObject = ServiceLocator.Instance.GetService<PoolProvider>().RequestGameObject("unlockZoneFX");
            fxObject.transform.position = this.transform.position;
        }
    }

    public void OnDragEnter()
    {
        SetState(CellState.Highlighted);
    }

    public void OnDragLeave()
    {
        // Leaving returns to Normal, not to the prior state, so a merge highlight on an unlocked
        // cell is cleared too.
        SetState(CellState.Normal);
    }

    public void SetAsPartyHouse(bool value)
    {
        partyStarsParticle.gameObject.SetActive(value);
    }

    public void SetState(CellState state)
    {
        cellState = state;

        switch (cellState)
        {
            case CellState.Normal:
                unlockedCellRenderer.gameObject.SetActive(isUnlocked);
                lockedCellRenderer.gameObject.SetActive(!isUnlocked);

                // A locked cell keeps its highlight sprites in whatever state they already had.
                if (isUnlocked)
                {
                    highlightRenderer.gameObject.SetActive(false);
                    mergeHighlight.gameObject.SetActive(false);
                }

                break;

            case CellState.Highlighted:
                highlightRenderer.gameObject.SetActive(isUnlocked);
                break;

            case CellState.MergeHighlighted:
                mergeHighlight.gameObject.SetActive(isUnlocked);
                break;

            // Hidden forces the locked look without touching isUnlocked, so a later Normal
            // restores the real one.
            case CellState.Hidden:
                lockedCellRenderer.gameObject.SetActive(true);
                unlockedCellRenderer.gameObject.SetActive(false);
                highlightRenderer.gameObject.SetActive(false);
                mergeHighlight.gameObject.SetActive(false);
                break;
        }
    }
}
