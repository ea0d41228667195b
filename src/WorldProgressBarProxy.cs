/*
 * Builds a world progress bar sized from box colliders on a building asset. Each read of
 * controller instantiates a new bar from the prefab under parentAsset whenever a collider is
 * found, and remembers the latest one.
 */
using UnityEngine;

public class WorldProgressBarProxy : MonoBehaviour
{
    [SerializeField]
    private GameObject parentAsset;
    [SerializeField]
    private BoxCollider2D boxForProgressBar;
    [SerializeField]
    private BoxCollider2D boxForProgressBarFill;
    [SerializeField]
    private GameObject worldProgressBarPrefab;

    private WorldProgressBarController worldProgressBarControllerRef;
    public WorldProgressBarController controller
    {
        get
        {
            worldProgressBarControllerRef = CreateWorldProgressBarFromBoxes();
            return worldProgressBarControllerRef;
        }
    }

    /// <summary>
    /// Uses boxForProgressBar, or else the first BoxCollider2D under parentAsset; with neither it
    /// creates nothing and returns null. The fill takes boxForProgressBarFill's size or 80% of the
    /// background, so a 2 by 0.5 box gives a 1.6 by 0.4 fill.
    /// </summary>
    private WorldProgressBarController CreateWorldProgressBarFromBoxes()
    {
        WorldProgressBarController wpbc = null;
        var bc2d = boxForProgressBar != null ? boxForProgressBar : parentAsset.GetComponentInChildren<BoxCollider2D>();
        if (bc2d != null)
        {
            var go = AssetHelper.InstantiateAsset<GameObject>(worldProgressBarPrefab,
            parentAsset.transform, false);
            wpbc = go.GetComponent<WorldProgressBarController>();

            wpbc.SetBgSize(bc2d.size.x, bc2d.size.y);
            if (boxForProgressBarFill == null)
            {
                wpbc.SetFillSize(bc2d.size.x * 0.8f, bc2d.size.y * 0.8f);
            }
            else
            {
                wpbc.SetFillSize(boxForProgressBarFill.size.x, boxForProgressBarFill.size.y);
            }
        }
        return wpbc;
    }

    
}
