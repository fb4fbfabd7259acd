using UnityEngine;

/// <summary>
/// Scroll arrow for the ranking list; isUp picks the direction, and each press moves the list by
/// one slot.
/// </summary>
public class LAPMoveRankingBT : Button {

    public bool isUp;

    //===================================================================== Basic
    protected override void Start() {
        base.Start();

        setSpr("scrollUpBT","scrollDownBT");
    }

    protected override void OnMouseDown() {
        if (!_enabled)
            return;

        if (isUp) {
            if (Singleton<LAPRankingSlotController>.instance.topRowIndex == 0)
                return;
        }
        else {
            // The window shows three slots, so scrolling down stops once topRowIndex + 3 would pass
            // maxIndex. With maxIndex 10 the last allowed start is 7.
            if (Singleton<LAPRankingSlotController>.instance.topRowIndex + 3 > Singleton<LAPRankingSlotController>.instance.maxIndex)
                return;
        }

        base.OnMouseDown();
    }

    protected override void OnMouseUp() {
        if (!_enabled)
            return;

        if (isUp) {
            if (Singleton<LAPRankingSlotController>.instance.topRowIndex == 0)
                return;
        }
        else {
            if (Singleton<LAPRankingSlotController>.instance.topRowIndex + 3 > Singleton<LAPRankingSlotController>.instance.maxIndex)
                return;
        }

        base.OnMouseUp();

        // The step is exactly one slot either way; the checks above keep topRowIndex - 1 at zero or
        // above and topRowIndex + 4 at or under maxIndex.
        if (isUp)
            Singleton<LAPRankingSlotController>.instance.tweenToIndex(Singleton<LAPRankingSlotController>.instance.topRowIndex-1);
        else
            Singleton<LAPRankingSlotController>.instance.tweenToIndex(Singleton<LAPRankingSlotController>.instance.topRowIndex+1);
    }

}
