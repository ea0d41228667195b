/*
 * Pans the camera by mouse drag and reports when the camera moves. After initialization it centres
 * the camera on the main building's grid cell plus the building's click offset, then stores that
 * position in PlayerManager. Each frame, Update records the press point on mouse-down and calls
 * LeftMouseDrag while the button is held. Drags are ignored over UI, while any popup is open, or
 * while SnapToGridController.moving is set. Static draggingCamera and closeAnyAnnoyingStuff are
 * flags that any code can read or set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Linq;

public class DragCameraController : MonoBehaviour {
    [SerializeField]
    private Camera mainCamera;

	/// <summary>
	/// Screen-space press point, captured on mouse-down.
	/// </summary>
	private Vector3 hit_position = Vector3.zero;
	private Vector3 current_position = Vector3.zero;
	/// <summary>
	/// Transform position at press time; every drag frame offsets from this, not from the previous
	/// frame.
	/// </summary>
	private Vector3 camera_position = Vector3.zero;

    public delegate void ChangeCameraPosition(float posX, float posY);
    public static event ChangeCameraPosition OnChangeCameraPosition;

    public static bool draggingCamera = false;

    /// <summary>
    /// Starts far from any normal value so the first Update's comparison differs and raises
    /// OnChangeCameraPosition.
    /// </summary>
    private Vector3 lastPosition = new Vector3(999, 999, 999);
    private float cameraSize = 9999;

    public static bool closeAnyAnnoyingStuff = false;

    /// <summary>
    /// Threshold given to EpsilonVector3Any: one unit on x or y counts as movement, and z is not
    /// compared.
    /// </summary>
    Vector3 EpsilonCameraVector = new Vector3(1, 1, 0);

    // Use this for initialization
    System.Collections.IEnumerator Start () 
    {
        // Wait for loading
        while (!Singleton<InitializationManager>.Instance.IsReady()) {
            yield return null;
        }

        mainCamera = Camera.main;

        Building mainBuilding = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault(x => x.id == "mainBuilding");

        Grid mainBuildingGrid = Singleton<DAO>.Instance.data.Minigame.Grid.FirstOrDefault(x => x.middle == "mainBuilding");

        if(mainBuilding != null && mainBuildingGrid != null)
        {
            Jalvinix.Common.CameraHelper.CenterCameraToPosition(new Vector3(mainBuildingGrid.pos_x + mainBuilding.onClickCameraOffset_x,
                                                            mainBuildingGrid.pos_y + mainBuilding.onClickCameraOffset_y,
                                                            this.mainCamera.transform.position.z));
        }

        // The camera position is stored after any centring, so PlayerManager gets the final start
        // position.
        Singleton<PlayerManager>.Instance.SetCameraPosition(mainCamera.transform.position);
    }

    private void OnMouseDown()
    {
    }

    private void OnMouseDrag()
    {
    }

    void OnMouseUp()
    {
    }

    void Update () 
    {
        if (!EventSystem.current.IsPointerOverGameObject()) 
        {
            if(Singleton<PopupManager>.Instance.GetOpenPopupsAmount() == 0 && !SnapToGridController.moving) 
            {
                if (Input.GetMouseButtonDown (0)) 
                {
                    hit_position = Input.mousePosition;
                    camera_position = this.transform.position;
                } 

                if (Input.GetMouseButton (0)) 
                {
                    current_position = Input.mousePosition;
                    LeftMouseDrag();
                }
            }
            // The release clears draggingCamera even while a popup is open or snapping is active,
            // but not when the pointer is over UI.
            if(Input.GetMouseButtonUp(0)) 
            {
                draggingCamera = false;
            }
        }

        // Fires on a position change past EpsilonCameraVector or a zoom change over 1. Listeners
        // receive only x and y.
        if (Jalvinix.Common.Utils.EpsilonVector3Any(this.lastPosition, this.transform.position, this.EpsilonCameraVector) || Mathf.Abs(this.cameraSize - this.mainCamera.orthographicSize) > 1)
        {
            this.lastPosition = this.transform.position;
            this.cameraSize = this.mainCamera.orthographicSize;

            if(OnChangeCameraPosition != null)
                OnChangeCameraPosition(this.lastPosition.x, this.lastPosition.y);
        }
	}

	private void LeftMouseDrag ()
	{
		// From the Input.mousePosition screen position calculate the world position
		Vector3 current_position = Camera.main.ScreenToWorldPoint(this.current_position);
		// Both points are converted through the same current camera, so their world difference
		// does not depend on where the camera has already moved.
		Vector3 hit_position = Camera.main.ScreenToWorldPoint(this.hit_position);

        // draggingCamera is set once the pointer has moved 0.2 world units from the press point on
        // either axis; it is cleared only on release.
        if(Jalvinix.Common.Utils.EpsilonVector3Any(current_position, hit_position,new Vector3(0.2f,0.2f,0)))   
        {
            draggingCamera = true;
        }


        Vector3 diff = current_position - hit_position;
        // The result is negated so the world follows the pointer. Example: the pointer moves 2
        // world units right, diff becomes (-2,0,0), and the camera moves 2 units left of its press
        // position.
        diff *= -1;
        Vector3 targetPosition = camera_position + diff;

        // The allowed target is y from 2.5 to gridMaxY-5 and x from 1.5 to gridMaxX-1.5; with
        // gridMaxX 30, x must stay within 1.5..28.5. A target outside these ranges is not clamped;
        // the camera simply stays put that frame.
        if (targetPosition.y < 2.5 || targetPosition.y > GridController.gridMaxY-5 )
        {
            return;
        }
        if (targetPosition.x < 1.5 || targetPosition.x > GridController.gridMaxX - 1.5    )
        {
            return;
        }
        // Calculate how much to move the camera
        // Move the camera by that amount but in the opposite direction
        mainCamera.transform.position =camera_position + diff;
        CalculateInvisibleObjects();

        // The flag is one-shot: the first successful pan closes the speed-up popup and clears it.
        if (closeAnyAnnoyingStuff)
        {
            PopupHelper.CloseSpeedUpPopup();
            closeAnyAnnoyingStuff = false;
        }
        
    }

    void CalculateInvisibleObjects()
    {
    }
}
