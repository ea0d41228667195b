/*
 * Holds the Image of a building's UI asset so its colour can be tinted.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingAssetController : MonoBehaviour
{
    public Image image;
}
