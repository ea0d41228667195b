/*
 * On each enable, tints every Image under the listed containers with colors drawn from the
 * palette. Depending on the mode, all containers share one color, or each container gets its own
 * independent draw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PaletteToImageBehaviour : MonoBehaviour {

	[SerializeField]
	private List<Color> palette;

	[SerializeField] private PaletteBehaviourType howToBehave;

	[SerializeField]
	private List<GameObject> whereToFindImagesToTint;
	
	private void OnEnable()
	{
		var randomGen = new System.Random();
		if (howToBehave == PaletteBehaviourType.ONE_RANDOM_COLOR_TO_ALL)
		{
			// An empty palette makes Next(0) return 0, and indexing element 0 then throws.
			Color randomColor = palette[randomGen.Next(palette.Count)];
			foreach(var cont in whereToFindImagesToTint)
			{
				ApplyColorToImages(randomColor, cont);
			}
		}
		else if(howToBehave == PaletteBehaviourType.ONE_RANDOM_COLOR_TO_EACH)
		{
			foreach (var cont in whereToFindImagesToTint)
			{
				Color randomColor = palette[randomGen.Next(palette.Count)];
				ApplyColorToImages(randomColor, cont);
			}
		}
	}

	private void ApplyColorToImages(Color randomColor, GameObject container)
	{
		// GetComponentsInChildren includes the container's own Image and skips inactive children.
		Image[] graphicsToTint = container.GetComponentsInChildren<Image>();
		foreach (var img in graphicsToTint)
		{
			img.color = randomColor;
		}
	}
}
