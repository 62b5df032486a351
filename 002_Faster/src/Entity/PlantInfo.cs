using System;
using FluorineFx;

namespace Faster.Entity
{
    /// <summary>
    /// 盆栽信息
    /// </summary>
    public class PlantInfo : IEquatable<PlantInfo>
    {
        /// <summary>
        /// 盆栽ID
        /// </summary>
        public int PlantID { get; set; }
        /// <summary>
        /// 盆栽名称
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string PlantName { get; set; }
        /// <summary>
        /// 盆栽当前HP
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantHP { get; set; }
        /// <summary>
        /// 盆栽最大HP
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantMaxHP { get; set; }
        /// <summary>
        /// 盆栽高度
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantHeight { get; set; }
        /// <summary>
        /// 盆栽宽度
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantWidth { get; set; }
        /// <summary>
        /// 盆栽产值
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantOutput { get; set; }
        /// <summary>
        /// 盆栽类型
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantType { get; set; }
        /// <summary>
        /// 盆栽等级
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantLevel { get; set; }
        /// <summary>
        /// 盆栽攻击力
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantAttack { get; set; }
        /// <summary>
        /// 盆栽闪避
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantDodge { get; set; }
        /// <summary>
        /// 盆栽速度
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantSpeed { get; set; }
        /// <summary>
        /// 品质等级
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantQualityLevel { get; set; }
        /// <summary>
        /// 品质描述
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string PlantQuality { get; set; }
        /// <summary>
        /// 战斗力
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantFighting { get; set; }
        /// <summary>
        /// 盆栽命中
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PlantHit { get; set; }
        /// <summary>
        /// 寄居地
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public long StayAt { get; set; }
        /// <summary>
        /// 花园浇水除虫剩余时间
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int LeftTime { get; set; }
        /// <summary>
        /// 盆栽光合剩余时间
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int PhotosynthesisTime { get; set; }
        /// <summary>
        /// 地图X坐标
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int X { get; set; }
        /// <summary>
        /// 地图Y坐标
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Y { get; set; }
        /// <summary>
        /// 可以浇水除虫吗
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool CanWarting { get; set; }
        /// <summary>
        /// 可以施肥吗
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool CanFertilize { get; set; }
        /// <summary>
        /// 可以采摘吗
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool CanGain { get; set; }
        /// <summary>
        /// 花园状态
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int GardenStat { get; set; }
        /// <summary>
        /// 剩余时间(秒)
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public double LeftSeconds { get; set; }
        /// <summary>
        /// 下次浇水除虫时间
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime NextWartingTime { get; set; }
        /// <summary>
        /// 下次施肥时间
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime NextFertilizeTime { get; set; }
        /// <summary>
        /// 下次采摘时间
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime NextGainTime { get; set; }
        /// <summary>
        /// 盆栽拥有者ID
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public long OwnerID { get; set; }
        /// <summary>
        /// 盆栽拥有者Name
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string OwnerName { get; set; }
        /// <summary>
        /// 和另一个对象相等吗?
        /// </summary>
        /// <param name="other">另一个对象</param>
        /// <returns>返回判断信息</returns>
        public bool Equals(PlantInfo other)
        {
            // Equality rests on PlantID alone, so two records with the same ID count as equal even
            // when their HP, position, owner or care timers differ; a null argument always gives
            // false. PlantID is also the only property not marked XmlIgnore, so it is the only
            // value an XmlSerializer round trip keeps, and a deserialized copy still equals the
            // plant it came from. Collections that compare through
            // EqualityComparer<PlantInfo>.Default, such as List.Contains or IndexOf, use this
            // method. Adding another property to this check would make a stale snapshot stop
            // matching the same plant after a refresh.
            return other != null && PlantID == other.PlantID;
        }
    }
}
