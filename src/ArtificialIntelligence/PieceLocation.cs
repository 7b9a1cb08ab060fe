/*
 * Names four nested board regions, from the full eight-by-eight area down to two-by-two.
 */
using LOA;


namespace ArtificialIntelligence
{
    public enum PieceLocation
    {
        EightByEight,//0, 
        SixBySix, //1
        FourByFour,//2
        TwoByTwo // 3
    };


}
