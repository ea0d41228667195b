/*
 * Controls a building art's look: half alpha while it awaits placement, full alpha once placed,
 * and a toggle for the selection shadow. Null entries in the sprite array are skipped.
 */
using UnityEngine;

public class BuildingMinigameController : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer[] spriteRenderers;
    [SerializeField]
    private GameObject shadowWhenSelected;

    public void ToggleShadowWhenSelected()
    {
        // Flips the shadow on or off from its current state.
        shadowWhenSelected.SetActive(!shadowWhenSelected.activeSelf);

    }

    public void MakeNotPlaced()
    {
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i] == null)
                continue;

            Color c = spriteRenderers[i].color;
            c.a = 0.5f;
            spriteRenderers[i].color = c;
        }
    }

    public void MakeBuildingPlaced()
    {
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i] == null)
                continue;

            Color c = spriteRenderers[i].color;
            c.a = 1f;
            spriteRenderers[i].color = c;
        }
    }
}
