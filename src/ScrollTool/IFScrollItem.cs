/*
 * Item contract: OnScrollInit gets the FScrollPage and ItemID; OnScrollClick and OnScrollPitch
 * take no arguments.
 */
namespace ScrollTool
{
    //Item需要一个打标机
    internal interface IFScrollItem
    {
        void OnScrollInit(FScrollPage page, int ItemID);
        void OnScrollClick();
        void OnScrollPitch();
    }
}
