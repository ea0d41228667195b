/*
 * Shows a popup by sliding its panel from HidenPosition to the anchored position captured in Awake
 * while fading the overlay in. Hiding slides it back while fading out and deactivates the popup
 * when the slide ends.
 */
using UnityEngine;
using DG.Tweening;

public class PopupSlideAnimationBehaviour : PopupAnimationsBehaviour {
	[SerializeField] CanvasGroup _overlay;
	[SerializeField] RectTransform _panel;
	Vector3 _originalPosition;
	public Vector3 HidenPosition;
	
	float originalAlpha;
	
	void Awake() {
		// Captured once, so every Show returns to the authored position.
		_originalPosition = _panel.anchoredPosition;
        originalAlpha = _overlay.alpha;
	}
	
	public override void Show() {
		gameObject.SetActive (true);

		_overlay.alpha = 0.0f;
		DOTween.To(() => _overlay.alpha, x => _overlay.alpha = x, originalAlpha, .1f);

		_panel.anchoredPosition = HidenPosition;
		_panel.DOAnchorPos(_originalPosition, 0.15f)
			.SetEase(Ease.OutBack);
	}
	
	public override void Hide(PopupBaseController pbc) {
		DOTween.To(() => _overlay.alpha, x => _overlay.alpha = x, 0.0f, .1f);
		
		_panel.DOAnchorPos (HidenPosition, 0.15f)
			.SetEase(Ease.InBack)
			.OnComplete(()=>{
				DeactivatePopup(pbc);
			});
	}
}
