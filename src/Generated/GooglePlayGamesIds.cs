/*
 * Lists nine achievement identifier strings as compile-time constants. Because they are const,
 * each value is copied into the calling code when that code is compiled, so code that uses a
 * changed value must be rebuilt before it sees the new string.
 */
namespace PELSALIA.AoK.Generated
{
    public static class GooglePlayGamesIds
    {
        public const string achievement_happy_peasants = "<achievement-id-happy-peasants>";
        public const string achievement_first_steps_taken = "<achievement-id-first-steps-taken>";
        public const string achievement_a_true_noble = "<achievement-id-a-true-noble>";
        public const string achievement_knight_of_fortune = "<achievement-id-knight-of-fortune>";
        public const string achievement_together_we_stand = "<achievement-id-together-we-stand>";
        public const string achievement_mighty_bastion = "<achievement-id-mighty-bastion>";
        public const string achievement_quest_master = "<achievement-id-quest-master>";
        public const string achievement_rising_empire = "<achievement-id-rising-empire>";
        public const string achievement_traveling_merchant = "<achievement-id-traveling-merchant>";
    }
}
