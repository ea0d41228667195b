/*
 * Describes one achievement and checks the player's progress on it. Its requirement rows are
 * looked up by requirementId and cached, and the main requirement and its currency row are cached
 * on top of them. The progress properties read the player's action counters for each requirement's
 * type and item, so their results follow the counters while the cached rows stay as first loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class Achievement : BaseDAO {
    public string id;
    public string preconditionId;
    public string requirementId;
    public string rewardsId;
    public int displayOrder;
    public string achievementName;
    public string achievementDescription;
    public string icon;
    public int playerLevelNeeded;

    private List<AchievementRequirement> _requirements;
    private AchievementRequirement _mainRequirement;
    private Currency _mainRequirementAsCurrency;

    public bool isFullfilled {
        get {
            return AreRequirementsFulfilled(this);
        }
    }

    public bool isClaimed {
        get {
            return PlayerManager.Instance.GetClaimedAchievementIds().Contains(id);
        }
    }

    public List<AchievementRequirement> requirements {
        get {
            if (_requirements == null) {
                // Several requirement rows can share one requirementId; when none match, the
                // result is an empty list, not null.
                _requirements = DAO.Instance.data.Achievements.AchievementRequirement.Where(x => x.id == requirementId).ToList();
            }
            return _requirements;
        }
    }

    public AchievementRequirement mainRequirement {
        get {
            // The first requirement row counts as the main one. With no rows it stays null and is
            // looked up again on the next read.
            if (_mainRequirement == null && requirements != null && requirements.Count > 0) {
                _mainRequirement = requirements.First();
            }
            return _mainRequirement;
        }
    }

    public Currency mainRequirementAsCurrency {
        get {
            if (_mainRequirementAsCurrency == null && mainRequirement != null) {
                // Finds the currency whose id equals the main requirement's itemId; stays null
                // when no currency has that id.
                _mainRequirementAsCurrency = DAO.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == mainRequirement.itemId);
            }

            return _mainRequirementAsCurrency;
        }
    }

    /// <summary>
    /// Sums the counters across all requirements, each capped at its amount, so a surplus in one
    /// cannot make up for another that is still short.
    /// </summary>
    public int completedRequirementAmount {
        get {
            int counter = 0;
            foreach (var requirement in requirements) {
                counter += Math.Min(PlayerManager.Instance.GetActionCounter(requirement.typeEnum, requirement.itemId), requirement.requiredAmount);
            }

            return counter;
        }
    }

    /// <summary>
    /// Pairs with completedRequirementAmount for progress: counters 5 and 1 against amounts 3 and 4
    /// give min(5,3) + min(1,4) = 4 of 3 + 4 = 7.
    /// </summary>
    public int totalRequiredAmount {
        get {
            int counter = 0;
            foreach (var requirement in requirements) {
                counter += requirement.requiredAmount;
            }

            return counter;
        }
    }

    /// <summary>
    /// True only when every counter reaches its requiredAmount; an achievement with no requirement
    /// rows counts as fulfilled.
    /// </summary>
    public static bool AreRequirementsFulfilled(Achievement achievement) {
        var requirements = achievement.requirements;

        foreach (var requirement in requirements) {
            int amount = PlayerManager.Instance.GetActionCounter(requirement.typeEnum, requirement.itemId);
            if (amount < requirement.requiredAmount) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when any requirement uses the given action type.
    /// </summary>
    public bool IsAchievementOfType(ActionType actionType) {
        foreach (var requirement in requirements) {
            if (requirement.typeEnum == actionType) {
                return true;
            }
        }

        return false;
    }
}
