using System;

[Serializable]
public class Prefs
{
    public bool pushNotification;
    public bool wasAutoCombatTutorial;
}
