/*
 * Carries nickname and level from a migration check back to its caller.
 */
namespace Project.Title {
    public class MigrateData {
        public string UserName = string.Empty;
        public int Level = 1;
    }
}
