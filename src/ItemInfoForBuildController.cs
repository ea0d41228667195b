/*
 * Fills a build requirement row: 3 got of 5 required shows "3/5" with a slider value of 0.6, and
 * the prefab loaded from Resources by prefabId is added under itemToBuild.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoForBuildController : MonoBehaviour
{
    [SerializeField]
    GameObject itemToBuild;
    [SerializeField]
    Text amountRequiredGot;
    [SerializeField]
    Slider amountRequiredSlider;


    public void Init(string prefabId, int amountRequired, int amountGot)
    {
        amountRequiredGot.text = amountGot + "/" + amountRequired;
        amountRequiredSlider.value = (float)amountGot / (float)amountRequired;
        Instantiate(Resources.Load(prefabId) as GameObject, itemToBuild.transform, false);
    }
}
