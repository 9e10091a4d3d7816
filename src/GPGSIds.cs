 /// <summary>
 /// Holds string identifiers for 30 achievements and one leaderboard as compile-time constants, so
 /// code refers to them by name instead of repeating literals. The members are independent and
 /// their order has no effect, which is why the single leaderboard entry can sit among the
 /// achievements.
 /// </summary>
 public static class GPGSIds
 {
 /// <summary>
 /// Because these are const, each value is copied into every assembly that reads it at compile
 /// time. After changing a value, rebuild all code that uses it, or that code keeps the old string.
 /// </summary>
 public const string achievement_driving_force = "<achievement_driving_force_id>";
 public const string achievement_fiftyfifty = "<achievement_fiftyfifty_id>";
 public const string achievement_rising_star = "<achievement_rising_star_id>";
 public const string achievement_amateur = "<achievement_amateur_id>";
 public const string achievement_wallflower = "<achievement_wallflower_id>";
 public const string achievement_dodge_this = "<achievement_dodge_this_id>";
 public const string achievement_hero = "<achievement_hero_id>";
 public const string achievement_competitor = "<achievement_competitor_id>";
 public const string achievement_artful_dodger = "<achievement_artful_dodger_id>";
 public const string achievement_flipper = "<achievement_flipper_id>";
 public const string achievement_touch = "<achievement_touch_id>";
 public const string achievement_combo_crush = "<achievement_combo_crush_id>";
 public const string achievement_poseidon = "<achievement_poseidon_id>";
 public const string achievement_and_another_one = "<achievement_and_another_one_id>";
 public const string achievement_eagle_eye = "<achievement_eagle_eye_id>";
 public const string achievement_built_to_perform = "<achievement_built_to_perform_id>";
 public const string achievement_average_joe = "<achievement_average_joe_id>";
 public const string achievement_champion = "<achievement_champion_id>";
 public const string achievement_proven_vet = "<achievement_proven_vet_id>";
 /// <summary>
 /// This is the only leaderboard identifier here; every other constant in the class starts with
 /// achievement_.
 /// </summary>
 public const string leaderboard_compete_leaderboard = "<leaderboard_compete_leaderboard_id>";
 public const string achievement_hermes = "<achievement_hermes_id>";
 public const string achievement_epic_influencer = "<achievement_epic_influencer_id>";
 public const string achievement_nice_ups = "<achievement_nice_ups_id>";
 public const string achievement_onward_to_glory = "<achievement_onward_to_glory_id>";
 public const string achievement_boss = "<achievement_boss_id>";
 public const string achievement_newbie = "<achievement_newbie_id>";
 public const string achievement_social_butterfly = "<achievement_social_butterfly_id>";
 public const string achievement_comeback_kid = "<achievement_comeback_kid_id>";
 public const string achievement_legend = "<achievement_legend_id>";
 public const string achievement_golden_god = "<achievement_golden_god_id>";
 /// <summary>
 /// A static class cannot be instantiated, so members are always read as GPGSIds.name; add new
 /// identifiers as further const fields.
 /// </summary>
 public const string achievement_hoarder = "<achievement_hoarder_id>";
 }
