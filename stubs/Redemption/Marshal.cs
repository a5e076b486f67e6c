// Part of the stand-in for Redemption (see Redemption.cs). The program releases Redemption's COM
// objects with Marshal.ReleaseComObject; there is no COM here, and for the stand-in's plain objects
// System.Runtime.InteropServices.Marshal throws ArgumentException ("Value must be a Com object").
// C# binds the program's calls to a type of the program's own namespace before those of its using
// directives, so this class takes those calls and src/ stays as it is.
namespace BrabeLor
{
    public static class Marshal
    {
        /// <summary>Releases nothing: the stand-in's objects are plain objects.</summary>
        public static int ReleaseComObject(object o)
        {
            return 0;
        }
    }
}
