/// <summary>
/// Three tutorial kinds: Drive (the default), Fly and Build.
/// </summary>
public enum TutorialType {
    Drive,
    Fly,
    Build,
}
