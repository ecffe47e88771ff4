/*
 * Identifies hint dialogs, grouped by name prefix into Endurance, TimeAttack, FishHunt, FishHook
 * and FishTank blocks, followed by two statistics screen hints, with None as zero.
 */
namespace JalvoTra.Core
{
    public enum HintDialogIDS
    {
        None = 0,

        EnduranceStory,
        EnduranceBoomer,
        EnduranceSwarmer,
        EnduranceGoldfish,
        EnduranceBlueBoss,
        EnduranceGreenBoss,
        EnduranceGrubber,
        EnduranceInflater,
        EnduranceFeeder,
        EndurancePollutionMeter,
        EnduranceLives,
        EnduranceOctopus,
        EnduranceColourBubble,
        EnduranceBubbleSweepAndCombine,
        EnduranceSweepBubbleAndBurst,
        EnduranceComboBubbles,

        /// <summary>
        /// Values are implicit and sequential, so inserting a member anywhere shifts the numbers of
        /// all later members.
        /// </summary>
        TimeAttackStory,
        TimeAttackBonusFish,
        TimeAttackTapToDestroyFish,
        TimeAttackTapBubbleFish,
        TimeAttackDontTapToxicWaste,
        TimeAttackDontTapBoomer,
        TimeAttackPollutionMeter,

        FishHuntStory,
        FishHuntBonusFish,
        FishHuntAvoidBoomer,
        FishHuntAvoidBarrel,
        FishHuntCrosshairBubbles,
        FishHuntTapBubbleFish,
        FishHuntPollutionMeter,

        FishHookStory,
        FishHookControl,
        FishHookAvoidFishAndBarrels,
        FishHookShields,
        FishHookPollutionMeter,

        FishTankStory,
        FishTankIcons,
        FishTankTapToFeedFish,
        FishTankStatusHUD,
        FishTankFlickSnail,
        FishTankShoutToWakeFish,
        FishTankPollutionMeter,

        StatScreenTimeAttack,

        StatScreenFishHunt,
    }
}
