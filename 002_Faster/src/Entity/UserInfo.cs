/*
 * Holds a player's account and game state as plain mutable fields: identity and level, experience
 * counters, daily and hunting limits, money and other currencies, a settings object, a garden, and
 * lists of props, plants, friends, huntings and challenge data. Each property reads and writes one
 * backing field directly, with no validation, so nothing keeps related values such as left and
 * maximum counts in step. Reference-typed members start as null until assigned, and list getters
 * return the stored list itself, so callers that add to it change this object's state. The type is
 * partial and declares IEquatable<UserInfo>.
 */
namespace Faster.Entity
{
    #region Using Directives

    using System;
    using System.Collections.Generic;


    #endregion

    public partial class UserInfo : IEquatable<UserInfo>
    {
        /// <summary>
        /// The Settings and Garden setters replace the stored object wholesale, and the class keeps
        /// whatever is passed, including null.
        /// </summary>
        private UserSetting _settings;
        private int _userLevel;
        private string _userName;
        private int _userExperience;
        private string _userRandomString;
        /// <summary>
        /// Both random values are held as strings, so UserRandomNumber is stored as text rather
        /// than parsed to a number.
        /// </summary>
        private string _userRandomNumber;
        private string _userDomain;
        /// <summary>
        /// UserExperienceMin and UserExperienceMax are independent fields. No code here checks that
        /// UserExperience lies between them or that the minimum is below the maximum.
        /// </summary>
        private int _userExperienceMax;
        private int _userExperienceMin;
        /// <summary>
        /// Today's counters are not reset here. UserTodayExperience only changes when a caller sets
        /// it.
        /// </summary>
        private int _userTodayExperience;
        private int _userTodayExperienceMax;
        /// <summary>
        /// LeftHuntingTimes is not bounded by MaxHuntingTimes, and either can be set to any int,
        /// including negative values.
        /// </summary>
        private int _leftHuntingTimes;
        private int _maxHuntingTimes;
        private int _leftTerritoryTimes;
        /// <summary>
        /// This is a plain flag set by callers, and the class never updates it itself.
        /// </summary>
        private bool _updateUserInfoSuccess;
        /// <summary>
        /// Cookies are stored as a single string exactly as given, with no parsing or splitting
        /// here.
        /// </summary>
        private string _cookies;
        private string _faceUrl;
        private GardenInfo _garden;
        /// <summary>
        /// The lists below are separate objects, so this class does not add a plant in
        /// TerritoryPlants to Plants or ChallengePlants.
        /// </summary>
        private List<PropsInfo> _props;
        private List<PlantInfo> _plants;
        private List<FriendInfo> _friends;
        private List<PlantInfo> _challengePlants;
        private List<PlantInfo> _territoryPlants;

        private List<HuntingInfo> _huntings;

        /// <summary>
        /// Experience and ExperienceMax are separate from UserExperience and UserExperienceMax, and
        /// setting one pair leaves the other unchanged.
        /// </summary>
        private int _experience;
        /// <summary>
        /// Backs the ExperienceMax property despite the different spelling.
        /// </summary>
        private int _expertienceMax;
        /// <summary>
        /// Money is a long while most other counters are int, so it can go past int.MaxValue
        /// (2,147,483,647).
        /// </summary>
        private long _money;
        private int _maxPlantingCount;
        private int _coupon;
        private int _honor;
        private int _openCaveGrid;
        private int _giftCertificates;
        /// <summary>
        /// UserID is 0 until assigned.
        /// </summary>
        private long _userID;
        private int _treeToday;
        private int _rank;
        private int _maxChallengeTimes;
        private List<PropsInfo> _challengeLottery;

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public int UserLevel
        {
            get { return _userLevel; }
            set { _userLevel = value; }
        }

        public string UserRandomString
        {
            get { return _userRandomString; }
            set { _userRandomString = value; }
        }

        public string UserRandomNumber
        {
            get { return _userRandomNumber; }
            set { _userRandomNumber = value; }
        }

        public string UserDomain
        {
            get { return _userDomain; }
            set { _userDomain = value; }
        }

        public int UserExperience
        {
            get { return _userExperience; }
            set { _userExperience = value; }
        }

        public int UserExperienceMin
        {
            get { return _userExperienceMin; }
            set { _userExperienceMin = value; }
        }

        public int UserExperienceMax
        {
            get { return _userExperienceMax; }
            set { _userExperienceMax = value; }
        }

        public int UserTodayExperience
        {
            get { return _userTodayExperience; }
            set { _userTodayExperience = value; }
        }

        public int UserTodayExperienceMax
        {
            get { return _userTodayExperienceMax; }
            set { _userTodayExperienceMax = value; }
        }

        public int LeftHuntingTimes
        {
            get { return _leftHuntingTimes; }
            set { _leftHuntingTimes = value; }
        }

        public int MaxHuntingTimes
        {
            get { return _maxHuntingTimes; }
            set { _maxHuntingTimes = value; }
        }

        public int LeftTerritoryTimes
        {
            get { return _leftTerritoryTimes; }
            set { _leftTerritoryTimes = value; }
        }

        public bool UpdateUserInfoSuccess
        {
            get { return _updateUserInfoSuccess; }
            set { _updateUserInfoSuccess = value; }
        }

        public string Cookies
        {
            get { return _cookies; }
            set { _cookies = value; }
        }

        public string FaceUrl
        {
            get { return _faceUrl; }
            set { _faceUrl = value; }
        }

        public UserSetting Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        public GardenInfo Garden
        {
            get { return _garden; }
            set { _garden = value; }
        }

        public List<PropsInfo> Props
        {
            get { return _props; }
            set { _props = value; }
        }

        public List<PlantInfo> Plants
        {
            get { return _plants; }
            set { _plants = value; }
        }

        public List<FriendInfo> Friends
        {
            get { return _friends; }
            set { _friends = value; }
        }

        public List<PlantInfo> ChallengePlants
        {
            get { return _challengePlants; }
            set { _challengePlants = value; }
        }

        public List<PlantInfo> TerritoryPlants
        {
            get { return _territoryPlants; }
            set { _territoryPlants = value; }
        }

        public List<HuntingInfo> Huntings
        {
            get { return _huntings; }
            set { _huntings = value; }
        }

        public int Experience
        {
            get { return _experience; }
            set { _experience = value; }
        }

        public int ExperienceMax
        {
            get { return _expertienceMax; }
            set { _expertienceMax = value; }
        }

        public long Money
        {
            get { return _money; }
            set { _money = value; }
        }

        public int MaxPlantingCount
        {
            get { return _maxPlantingCount; }
            set { _maxPlantingCount = value; }
        }

        public int Coupon
        {
            get { return _coupon; }
            set { _coupon = value; }
        }

        public int Honor
        {
            get { return _honor; }
            set { _honor = value; }
        }

        public int OpenCaveGrid
        {
            get { return _openCaveGrid; }
            set { _openCaveGrid = value; }
        }

        public int GiftCertificates
        {
            get { return _giftCertificates; }
            set { _giftCertificates = value; }
        }

        public long UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        public int TreeToday
        {
            get { return _treeToday; }
            set { _treeToday = value; }
        }

        public int Rank
        {
            get { return _rank; }
            set { _rank = value; }
        }

        public int MaxChallengeTimes
        {
            get { return _maxChallengeTimes; }
            set { _maxChallengeTimes = value; }
        }

        public List<PropsInfo> ChallengeLottery
        {
            get { return _challengeLottery; }
            // The setter stores the given reference, so the caller and this object then share one
            // list. Assigning null is accepted.
            set { _challengeLottery = value; }
        }
    }
}
