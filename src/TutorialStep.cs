/*
 * One tutorial step: its number, action, analytics id and up to three parameters.
 */
using System;

[Serializable]
public class TutorialStep : BaseDAO {
    public string step_id;
    public int step;
    public string action;
    public string analyticsId;
    public string param_1;
    public string param_2;
    public string param_3;
}
