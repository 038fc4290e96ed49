/// <summary>
/// Lists tutorial prompts, with None as the zero default.
/// </summary>
public enum TutorialType
{
    None,
    Jump,
    Slide,
    Left,
    Right,
    Attack,
    GoodLuck
}
