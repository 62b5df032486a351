namespace Faster.Entity
{
    public partial class UserInfo
    {
        /// <summary>
        /// Equality rests on UserID alone, as PlantInfo's rests on PlantID; null gives false.
        /// </summary>
        public bool Equals(UserInfo other)
        {
            return other != null && UserID == other.UserID;
        }
    }
}
