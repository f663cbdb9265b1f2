/*
 * Holds two BdryExtentBase references, A and B, set once in the constructor.
 */
namespace GarneRex
{

    public class IntersectionPair
    {
        public BdryExtentBase A { get; }
        public BdryExtentBase B { get; }
        public IntersectionPair(BdryExtentBase a, BdryExtentBase b)
        {
            A = a;
            B = b;
        }
    }
}
