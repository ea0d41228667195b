/*
 * Popup showing a title and a message; Init always applies the message-only size of 600 by 600
 * before setting both texts.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GenericInfoPopupController : PopupBaseController
{
    [SerializeField]
    private Text title = null;
    [SerializeField]
    private Text message = null;
    [SerializeField]
    private Transform positionForAssets = null;

    [SerializeField]
    private RectTransform popup = null;
    /// <summary>
    /// Popup sizes keyed by layout name; Init reads only the message-only entry.
    /// </summary>
    private Dictionary<string, Vector2> sizes = new Dictionary<string, Vector2>()
    {
        { "messageOnly", new Vector2(600, 600) },
        { "messageAndAsset", new Vector2(600, 900) },
    };


    public void Init(string title, string message)
    {
        popup.sizeDelta = sizes["messageOnly"];
        this.title.text = title;
        this.message.text = message;
    }

}
