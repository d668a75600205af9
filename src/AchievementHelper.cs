/*
 * Maps a power-up type and tier, or a badge index, to a fixed achievement id string and reports it
 * through the GSManager singleton with the value 100d. Each method picks its id from a switch and
 * leaves it empty when no case matches. An empty id is what stops the report call.
 */
using UnityEngine;

public static class AchievementHelper {
    public static void ReportPowerUpAchievement(POWER_UP_TYPE type, int tier) {
        // Stays empty unless a case below assigns it, and the report at the end checks for that.
        var id = string.Empty;
        switch (type) {
            case POWER_UP_TYPE.LIGHTNING:
                // Tier 1 and tier 2 each select their own id, and any other tier (0, 3, negative)
                // selects the third one. The same three-way choice is repeated for every power-up
                // type below.
                id = tier == 1 ? "CgkItv6qgM0fEAIQCw" :
                     tier == 2 ? "CgkItv6qgM0fEAIQKQ" :
                     "CgkItv6qgM0fEAIQMw";
                break;

            case POWER_UP_TYPE.MACHINE_GUN:
                id = tier == 1 ? "CgkItv6qgM0fEAIQAg" :
                     tier == 2 ? "CgkItv6qgM0fEAIQIQ" :
                     "CgkItv6qgM0fEAIQKw";
                break;

            case POWER_UP_TYPE.MIRROR_IMAGE:
                id = tier == 1 ? "CgkItv6qgM0fEAIQBw" :
                     tier == 2 ? "CgkItv6qgM0fEAIQJg" :
                     "CgkItv6qgM0fEAIQMA";
                break;

            case POWER_UP_TYPE.SHOCKWAVE:
                id = tier == 1 ? "CgkItv6qgM0fEAIQCQ" :
                     tier == 2 ? "CgkItv6qgM0fEAIQKA" :
                     "CgkItv6qgM0fEAIQMg";
                break;

            case POWER_UP_TYPE.SHOTGUN:
                id = tier == 1 ? "CgkItv6qgM0fEAIQAw" :
                     tier == 2 ? "CgkItv6qgM0fEAIQIg" :
                     "CgkItv6qgM0fEAIQLA";
                break;

            case POWER_UP_TYPE.CHAIN_LIGHTNING:
                id = tier == 1 ? "CgkItv6qgM0fEAIQBg" :
                     tier == 2 ? "CgkItv6qgM0fEAIQJQ" :
                     "CgkItv6qgM0fEAIQLw";
                break;

            case POWER_UP_TYPE.CHASER:
                id = tier == 1 ? "CgkItv6qgM0fEAIQBQ" :
                     tier == 2 ? "CgkItv6qgM0fEAIQJA" :
                     "CgkItv6qgM0fEAIQLg";
                break;

            case POWER_UP_TYPE.LASER:
                id = tier == 1 ? "CgkItv6qgM0fEAIQAQ" :
                     tier == 2 ? "CgkItv6qgM0fEAIQIA" :
                     "CgkItv6qgM0fEAIQKg";
                break;

            case POWER_UP_TYPE.METAL_WALL:
                id = tier == 1 ? "CgkItv6qgM0fEAIQBA" :
                     tier == 2 ? "CgkItv6qgM0fEAIQIw" :
                     "CgkItv6qgM0fEAIQLQ";
                break;

            case POWER_UP_TYPE.TIME_SLOW:
                id = tier == 1 ? "CgkItv6qgM0fEAIQCA" :
                     tier == 2 ? "CgkItv6qgM0fEAIQJw" :
                     "CgkItv6qgM0fEAIQMQ";
                break;

            // An unmatched type only logs a warning. id stays empty, so nothing is reported.
            default:
                Debug.LogWarning(type + " name not found!");
                break;
        }

        // Guards the report so an unknown type, which leaves id empty, never reaches
        // ReportAchievement.
        if (!string.IsNullOrEmpty(id)) {
            MonoSingleton<GSManager>.Instance.ReportAchievement(id, 100d);
        }
    }

    /// <summary>
    /// badgeIndex is zero-based: the switch adds 1, so index 0 selects case 1 and index 19 selects
    /// case 20. Any index outside 0 to 19 falls to the warning and reports nothing.
    /// </summary>
    public static void ReportBadgeAchievement(int badgeIndex) {
        var id = string.Empty;
        switch (badgeIndex + 1) {
            case 1:
                id = "CgkItv6qgM0fEAIQDA";
                break;
            case 2:
                id = "CgkItv6qgM0fEAIQDQ";
                break;
            case 3:
                id = "CgkItv6qgM0fEAIQDg";
                break;
            case 4:
                id = "CgkItv6qgM0fEAIQDw";
                break;
            case 5:
                id = "CgkItv6qgM0fEAIQEA";
                break;
            case 6:
                id = "CgkItv6qgM0fEAIQEQ";
                break;
            case 7:
                id = "CgkItv6qgM0fEAIQEg";
                break;
            case 8:
                id = "CgkItv6qgM0fEAIQEw";
                break;
            case 9:
                id = "CgkItv6qgM0fEAIQFA";
                break;
            case 10:
                id = "CgkItv6qgM0fEAIQFQ";
                break;
            case 11:
                id = "CgkItv6qgM0fEAIQFg";
                break;
            case 12:
                id = "CgkItv6qgM0fEAIQFw";
                break;
            case 13:
                id = "CgkItv6qgM0fEAIQGA";
                break;
            case 14:
                id = "CgkItv6qgM0fEAIQGQ";
                break;
            case 15:
                id = "CgkItv6qgM0fEAIQGg";
                break;
            case 16:
                id = "CgkItv6qgM0fEAIQGw";
                break;
            case 17:
                id = "CgkItv6qgM0fEAIQHA";
                break;
            case 18:
                id = "CgkItv6qgM0fEAIQHQ";
                break;
            case 19:
                id = "CgkItv6qgM0fEAIQHg";
                break;
            case 20:
                id = "CgkItv6qgM0fEAIQHw";
                break;
            // Out-of-range indices leave id empty, so the guard below skips the report.
            default:
                Debug.LogWarning("Invalid Badge Index!");
                break;
        }

        if (!string.IsNullOrEmpty(id)) {
            MonoSingleton<GSManager>.Instance.ReportAchievement(id, 100d);
        }
    }
}
