using UnityEngine;

// To add at the end of the movement process
public class PlaceBuildingController : MonoBehaviour
{

	[SerializeField]
	private BuildingController buildingController;

    /// <summary>
    /// Raised on click of a placement option after the building controller has handled it.
    /// </summary>
    public delegate void ClickOption(GameObject go);
    public static event ClickOption OnClickOption;

    private void OnMouseDown()
    {
        buildingController.ClickedOption(gameObject); // Building has been place back
        if(OnClickOption != null) OnClickOption(gameObject);

	}

}
