/*
 * Plays named Animator states for the stages of a building's life. The producing and sleeping
 * states follow the parent BuildingController's production events, which are subscribed only while
 * this component is enabled. The construction, ready, idle and placing states are set by outside
 * calls.
 */
using UnityEngine;

public class BuildingAnimationStatesController : AnimationStatesController
{
    [SerializeField] private GameObject _claimedEffect; 
    [SerializeField] private BuildingController _buildingController;

    /// <summary>
    /// Replaces the base Awake, so the Animator on this object and the BuildingController on this
    /// object or its parents always override the serialized values.
    /// </summary>
    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _buildingController = GetComponentInParent<BuildingController>();
    }

    private void OnEnable() 
    {
        // The same handlers are removed in OnDisable, so an object that is disabled and enabled
        // again never subscribes twice.
        _buildingController.OnProductionBegan += SetProducingState;
        _buildingController.OnProductionEnd += SetProducingEndState;
    }

    private void OnDisable()
    {
        _buildingController.OnProductionBegan -= SetProducingState;
        _buildingController.OnProductionEnd -= SetProducingEndState;
    }

    public void SetInConstructionState()
    {
        _animator.Play("BuildingInConstructionEntry");
    }

    public void SetInConstructionStateIdle()
    {
        _animator.Play("BuildingInConstruction");
    }

    public void SetReadyToOpenState()
    {
        _animator.Play("BuildingReadyToClaim");
    }

    public void SetIdleState()
    {
        // Each call spawns a new claimed effect as a child before the idle entry state plays.
        _claimedEffect.InstantiateAsset<GameObject>(transform, false);
        _animator.Play("BuildingIdleEntry");
    }

    public void SetPlacingState()
    {
        _animator.Play("BuildingIdle");
    }

    public void SetProducingState()
    {
        _animator.Play("BuildingProducing");
    }

    public void SetProducingEndState()
    {
        _animator.Play("BuildingSleeping");
    }
}
