/*
 * Holds one territory's state as plain mutable fields: an owner (ID, name, level), money figures,
 * an occupying user with its own ID, name, level and time, award and CD times, a help flag and the
 * plant list. Each property reads and writes its backing field directly, with no checks, so
 * callers must keep the owner and occupier data consistent themselves.
 */
namespace Faster.Entity
{
    using System;
    using System.Collections.Generic;

    public class TerritoryInfo
    {
        /// <summary>
        /// Starts as null until Plants is set. The getter returns this same list object, so changes
        /// made through it alter the territory.
        /// </summary>
        private List<PlantInfo> _plant;
        private long _ownerID;
        private string _ownerName;
        private int _userLevel;
        private long _costMoney;
        private long _income;
        private long _occupiedUserID;
        /// <summary>
        /// Unassigned DateTime fields hold DateTime.MinValue.
        /// </summary>
        private DateTime _awardTime;
        private int _occupiedUserLevel;
        private DateTime _occupiedTime;
        private DateTime _cdTime;
        private string _occupiedUserName;
        private bool _canHelp;

        public long OwnerID
        {
            get { return _ownerID; }
            set { _ownerID = value; }
        }

        public string OwnerName
        {
            get { return _ownerName; }
            set { _ownerName = value; }
        }

        public int UserLevel
        {
            get { return _userLevel; }
            set { _userLevel = value; }
        }

        public long CostMoney
        {
            get { return _costMoney; }
            set { _costMoney = value; }
        }

        public long Income
        {
            get { return _income; }
            set { _income = value; }
        }

        public long OccupiedUserID
        {
            get { return _occupiedUserID; }
            set { _occupiedUserID = value; }
        }

        public DateTime AwardTime
        {
            get { return _awardTime; }
            set { _awardTime = value; }
        }

        public int OccupiedUserLevel
        {
            get { return _occupiedUserLevel; }
            set { _occupiedUserLevel = value; }
        }

        public DateTime OccupiedTime
        {
            get { return _occupiedTime; }
            set { _occupiedTime = value; }
        }

        public DateTime CDTime
        {
            get { return _cdTime; }
            set { _cdTime = value; }
        }

        public string OccupiedUserName
        {
            get { return _occupiedUserName; }
            set { _occupiedUserName = value; }
        }

        public bool CanHelp
        {
            get { return _canHelp; }
            set { _canHelp = value; }
        }

        public List<PlantInfo> Plants
        {
            get { return _plant; }
            set { _plant = value; }
        }
    }
}
