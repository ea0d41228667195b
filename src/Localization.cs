/*
 * One localization key with its text in each supported language, one field per language, plus a
 * plain text field.
 */
using System;

[Serializable]
public class Localization : BaseDAO {
    public string key;
    public string text;
    public string English;
    public string Spanish;
    public string Korean;
    public string French;
    public string Portuguese;
    public string Thai;
    public string Russian;
    public string ChineseSimplified;
    public string ChineseTraditional;
}
