namespace MelroNex
{
    /// <summary>
    /// The local axis a bone points along; PhysicalBone turns it into boneAxisValue.
    /// </summary>
    public enum AxisEnum
    {
        x,
        xReverse,
        y,
        yReverse,
        z,
        zReverse
    }
}
