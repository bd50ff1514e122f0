/// <summary>
/// Three fitting choices: by width, by height, or width then height.
/// </summary>
public enum FittingType
{
    FitWidth,
    FitHeight,
    FitWidthThenHeight
}
