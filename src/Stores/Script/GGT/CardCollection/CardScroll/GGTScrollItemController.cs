/// <summary>
/// Makes the base container-position adjustment callable from outside, as the slider behaviour does
/// before each slider-driven move.
/// </summary>
public class GGTScrollItemController : ScrollItemController
{
    public void AdjustContainPositions()  {
        base.AdjustItemContainerPosition();
    }
}
