/*
 * Shows a popup by fading its overlay to the alpha captured in Awake while scaling the panel up
 * from 0.8 with overshoot. Hiding fades the overlay out and shrinks the panel to nothing, then
 * deactivates the popup.
 */
using UnityEngine;
using DG.Tweening;

public class PopupScaleAnimationBehaviour : PopupAnimationsBehaviour {
	[SerializeField] CanvasGroup _overlay;
	[SerializeField] RectTransform _panel;

	float originalAlpha;

	void Awake() {
		originalAlpha = _overlay.alpha;
	}

	public override void Show() {
		gameObject.SetActive (true);

		_overlay.alpha = 0.0f;
		DOTween.To(() => _overlay.alpha, x => _overlay.alpha = x, originalAlpha, .1f);

		_panel.localScale = Vector3.one * 0.8f;
		_panel.DOScale (Vector3.one, 0.15f)
			.SetEase(Ease.OutBack);


	}

	public override void Hide(PopupBaseController pbc) {
		DOTween.To(() => _overlay.alpha, x => _overlay.alpha = x, 0.0f, .1f);

		_panel.DOScale (Vector3.zero, 0.15f)
			.SetEase(Ease.InBack)
			.OnComplete(()=>{
				DeactivatePopup(pbc);
			});
	}
}
