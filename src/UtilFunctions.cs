namespace BrabeLor
{
    /// <summary>SplitByFolder creates one and calls nothing on it.</summary>
    internal class UtilFunctions
    {
    }
}
