// Stand-in for Unity.Mathematics: the code only imports the namespace and `math` (using static); none
// of its functions are called.
namespace Unity.Mathematics
{
    public static class math { }
}
