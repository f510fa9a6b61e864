/*
 * Collects every Achievement component on this GameObject, then sets them up, restores their saved
 * state or repairs them. Init must run before LoadAchievements or FixAchievements, because both
 * walk the array that Init fills. LoadAchievements reads saved progress and seen flags from M.PP
 * and passes each achievement its own entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsConfig : MonoBehaviour {
    
    public Achievement[] achievements;

    private bool _initialized;
    public bool Initialized { get { return _initialized; } }

    public void Init() {
        // Replaces any array assigned in the inspector with the components actually attached here.
        achievements = GetComponents<Achievement>();
        for (int i = 0; i < achievements.Length; i++) {
            achievements[i].Init();
        }
        _initialized = true;
    }

    public void LoadAchievements() {
        Dictionary<string,int> achievementsProgress = M.PP.GetAchievements();
        List<string> seenAchievements = M.PP.GetSeenAchievements(true);
        for (int i = 0; i < achievements.Length; i++) {
            // An achievement with no saved entry starts at zero progress instead of failing the
            // lookup.
            int achievementProgress = 0;
            Achievement achievement = achievements[i];
            if (achievementsProgress.ContainsKey(achievement.Type)) {
                achievementProgress = achievementsProgress[achievement.Type];
            }
            bool seen = seenAchievements.Contains(achievement.Type);

            achievement.LoadState(achievementProgress, seen);
        }
    }

    public void FixAchievements() {
        foreach(var achievement in achievements) {
            achievement.Fix();
        }
    }
}
