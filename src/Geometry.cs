using System;

namespace CydaZo
{
    /// <summary>
    /// Wall geometry and surcharges (SI: m, kPa, kN/m, kN/m3; angles in radians). Offsets are
    /// measured back from the wall face at the top of the wall.
    /// </summary>
    public class Geometry
    {
        /// <summary>
        /// Total height of the wall (m).
        /// </summary>
        public double Ht;
        /// <summary>
        /// Height of the partial wall being checked, Ht less the origin of its lowest course (m).
        /// </summary>
        public double DesignHt;
        /// <summary>
        /// Height of the back plane the external pressure acts on (m); set by the design.
        /// </summary>
        public double DesignHtExt;
        public double Embed;
        /// <summary>
        /// Setback of the face from vertical.
        /// </summary>
        public double Batter;
        /// <summary>
        /// Tilt of the base of the wall back into the soil.
        /// </summary>
        public double Tilt;
        public double SlopeAngle;
        /// <summary>
        /// Horizontal length of the backslope before it levels off (m).
        /// </summary>
        public double SlopeLength;
        /// <summary>
        /// Distance behind the wall at which the backslope starts (m).
        /// </summary>
        public double SlopeToeOffset;
        /// <summary>
        /// Equivalent backslope angles; set by Routines.GetEquivalentSlope when that preference is on.
        /// </summary>
        public double InternalEquivalentSlopeAngle;
        public double ExternalEquivalentSlopeAngle;
        public double AASHTOEquivalentSlopeAngle;

        public double LiveLoad;
        public double LiveOffset;
        public double LiveWidth;
        /// <summary>
        /// The live load is spread by Boussinesq rather than taken as a uniform surcharge.
        /// </summary>
        public bool LiveLoadBoussinesq;
        public double LiveLoad2;
        public double LiveLoad2Offset;
        public double LiveLoad2Width;
        public bool LiveLoad2Boussinesq;
        public double DeadLoad;
        public double DeadOffset;
        public double DeadWidth;
        public double DeadLoad2;
        public double Dead2Offset;
        public double Dead2Width;
        /// <summary>
        /// Uniform surcharge over the whole backfill (kPa).
        /// </summary>
        public double UniformLoad;
        /// <summary>
        /// Horizontal line load on the wall (kN/m).
        /// </summary>
        public double HorizontalLoad;

        public bool Water;
        /// <summary>
        /// Height of the water in front of the wall above its base (m).
        /// </summary>
        public double ElevFront;

        public double LpThickness;
        public double LpWidthFront;
        public double LpWidthRear;
        /// <summary>
        /// Width of the leveling pad under the base course (m); set by the design.
        /// </summary>
        public double LpWidth;

        public double ParapetWallHeight;
        public double ParapetWallWidth;
        public double ParapetWallDensity;

        /// <summary>
        /// Coverage ratio of the reinforcing (1 is full coverage).
        /// </summary>
        public double Rc;
        public double MaxGridSpacing;
        /// <summary>
        /// Elevations of the top and base of the wall (m); 0 when not given.
        /// </summary>
        public double TopElevation;
        public double BaseElevation;
        /// <summary>
        /// Reinforced design: the grid spacing is MaxGridSpacing (whole courses) instead of the
        /// spacing worked out from the unit depth.
        /// </summary>
        public bool OverrideSpacing;
        /// <summary>
        /// Reinforcement lengths: the minimum as a share of the wall height (MinLh) and in m
        /// (MinLen), the step they grow by (Increment), a fixed length for every layer (FixedLen,
        /// 0 for none) and the least embedment past the failure plane (MinEmbedmentLength).
        /// </summary>
        public double MinLh;
        public double MinLen;
        public double Increment;
        public double FixedLen;
        public double MinEmbedmentLength;
        /// <summary>
        /// Height of the top of the wall that may stand above whole courses (m), left out of the
        /// stack code.
        /// </summary>
        public double CapOffset;
        /// <summary>
        /// Offset of the base course (m).
        /// </summary>
        public double BaseBlockOffset;
        /// <summary>
        /// Depth below grade at which the dead load bears (m).
        /// </summary>
        public double DeadLoadEmbedment;
        /// <summary>
        /// The water behind the wall stands above the base of the reinforced zone.
        /// </summary>
        public bool waterAboveFooting;

        public Geometry()
        {
            Rc = 1.0;
            MaxGridSpacing = 0.8128;
            MinLh = 0.7;
            Increment = 0.1524;
            MinEmbedmentLength = 0.9144;
        }//End Create

        public Geometry(Geometry source) : this()
        {
            Copy(source);
        }//End Create

        public Geometry(cSaveItems items) : this()
        {
            LoadObjectData(items);
        }//End Create

        /// <summary>
        /// Angle of the back of the facing from the horizontal: 90 degrees plus the batter.
        /// </summary>
        public double Alpha
        {
            get { return Math.PI / 2 + Batter; }
        }

        public void Copy(Geometry source)
        {
            Ht = source.Ht;
            DesignHt = source.DesignHt;
            DesignHtExt = source.DesignHtExt;
            Embed = source.Embed;
            Batter = source.Batter;
            Tilt = source.Tilt;
            SlopeAngle = source.SlopeAngle;
            SlopeLength = source.SlopeLength;
            SlopeToeOffset = source.SlopeToeOffset;
            InternalEquivalentSlopeAngle = source.InternalEquivalentSlopeAngle;
            ExternalEquivalentSlopeAngle = source.ExternalEquivalentSlopeAngle;
            AASHTOEquivalentSlopeAngle = source.AASHTOEquivalentSlopeAngle;
            LiveLoad = source.LiveLoad;
            LiveOffset = source.LiveOffset;
            LiveWidth = source.LiveWidth;
            LiveLoadBoussinesq = source.LiveLoadBoussinesq;
            LiveLoad2 = source.LiveLoad2;
            LiveLoad2Offset = source.LiveLoad2Offset;
            LiveLoad2Width = source.LiveLoad2Width;
            LiveLoad2Boussinesq = source.LiveLoad2Boussinesq;
            DeadLoad = source.DeadLoad;
            DeadOffset = source.DeadOffset;
            DeadWidth = source.DeadWidth;
            DeadLoad2 = source.DeadLoad2;
            Dead2Offset = source.Dead2Offset;
            Dead2Width = source.Dead2Width;
            UniformLoad = source.UniformLoad;
            HorizontalLoad = source.HorizontalLoad;
            Water = source.Water;
            ElevFront = source.ElevFront;
            LpThickness = source.LpThickness;
            LpWidthFront = source.LpWidthFront;
            LpWidthRear = source.LpWidthRear;
            LpWidth = source.LpWidth;
            ParapetWallHeight = source.ParapetWallHeight;
            ParapetWallWidth = source.ParapetWallWidth;
            ParapetWallDensity = source.ParapetWallDensity;
            Rc = source.Rc;
            MaxGridSpacing = source.MaxGridSpacing;
            TopElevation = source.TopElevation;
            BaseElevation = source.BaseElevation;
            OverrideSpacing = source.OverrideSpacing;
            MinLh = source.MinLh;
            MinLen = source.MinLen;
            Increment = source.Increment;
            FixedLen = source.FixedLen;
            MinEmbedmentLength = source.MinEmbedmentLength;
            CapOffset = source.CapOffset;
            DeadLoadEmbedment = source.DeadLoadEmbedment;
            waterAboveFooting = source.waterAboveFooting;
            BaseBlockOffset = source.BaseBlockOffset;
        }//End Copy

        /// <summary>
        /// Reads the inputs SaveObjectData writes; a missing key keeps the current value. The
        /// values the design sets (DesignHtExt, the equivalent slopes, LpWidth) are not stored.
        /// </summary>
        public void LoadObjectData(cSaveItems items)
        {
            if (items == null) return;
            Ht = items.GetValue("Ht", Ht);
            DesignHt = items.GetValue("DesignHt", Ht);
            Embed = items.GetValue("Embed", Embed);
            Batter = items.GetValue("Batter", Batter);
            Tilt = items.GetValue("Tilt", Tilt);
            SlopeAngle = items.GetValue("SlopeAngle", SlopeAngle);
            SlopeLength = items.GetValue("SlopeLength", SlopeLength);
            SlopeToeOffset = items.GetValue("SlopeToeOffset", SlopeToeOffset);
            LiveLoad = items.GetValue("LiveLoad", LiveLoad);
            LiveOffset = items.GetValue("LiveOffset", LiveOffset);
            LiveWidth = items.GetValue("LiveWidth", LiveWidth);
            LiveLoadBoussinesq = items.GetValue("LiveLoadBoussinesq", LiveLoadBoussinesq);
            LiveLoad2 = items.GetValue("LiveLoad2", LiveLoad2);
            LiveLoad2Offset = items.GetValue("LiveLoad2Offset", LiveLoad2Offset);
            LiveLoad2Width = items.GetValue("LiveLoad2Width", LiveLoad2Width);
            LiveLoad2Boussinesq = items.GetValue("LiveLoad2Boussinesq", LiveLoad2Boussinesq);
            DeadLoad = items.GetValue("DeadLoad", DeadLoad);
            DeadOffset = items.GetValue("DeadOffset", DeadOffset);
            DeadWidth = items.GetValue("DeadWidth", DeadWidth);
            DeadLoad2 = items.GetValue("DeadLoad2", DeadLoad2);
            Dead2Offset = items.GetValue("Dead2Offset", Dead2Offset);
            Dead2Width = items.GetValue("Dead2Width", Dead2Width);
            UniformLoad = items.GetValue("UniformLoad", UniformLoad);
            HorizontalLoad = items.GetValue("HorizontalLoad", HorizontalLoad);
            Water = items.GetValue("Water", Water);
            ElevFront = items.GetValue("ElevFront", ElevFront);
            LpThickness = items.GetValue("LpThickness", LpThickness);
            LpWidthFront = items.GetValue("LpWidthFront", LpWidthFront);
            LpWidthRear = items.GetValue("LpWidthRear", LpWidthRear);
            ParapetWallHeight = items.GetValue("ParapetWallHeight", ParapetWallHeight);
            ParapetWallWidth = items.GetValue("ParapetWallWidth", ParapetWallWidth);
            ParapetWallDensity = items.GetValue("ParapetWallDensity", ParapetWallDensity);
            Rc = items.GetValue("Rc", Rc);
            MaxGridSpacing = items.GetValue("MaxGridSpacing", MaxGridSpacing);
            TopElevation = items.GetValue("TopElevation", TopElevation);
            BaseElevation = items.GetValue("BaseElevation", BaseElevation);
            OverrideSpacing = items.GetValue("OverrideSpacing", OverrideSpacing);
            MinLh = items.GetValue("MinLh", MinLh);
            MinLen = items.GetValue("MinLen", MinLen);
            Increment = items.GetValue("Increment", Increment);
            FixedLen = items.GetValue("FixedLen", FixedLen);
            MinEmbedmentLength = items.GetValue("MinEmbedmentLength", MinEmbedmentLength);
            CapOffset = items.GetValue("CapOffset", CapOffset);
            DeadLoadEmbedment = items.GetValue("DeadLoadEmbedment", DeadLoadEmbedment);
            waterAboveFooting = items.GetValue("waterAboveFooting", waterAboveFooting);
            BaseBlockOffset = items.GetValue("BaseBlockOffset", BaseBlockOffset);
        }//End load object data

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            items.AddValue("Ht", Ht);
            items.AddValue("DesignHt", DesignHt);
            items.AddValue("Embed", Embed);
            items.AddValue("Batter", Batter);
            items.AddValue("Tilt", Tilt);
            items.AddValue("SlopeAngle", SlopeAngle);
            items.AddValue("SlopeLength", SlopeLength);
            items.AddValue("SlopeToeOffset", SlopeToeOffset);
            items.AddValue("LiveLoad", LiveLoad);
            items.AddValue("LiveOffset", LiveOffset);
            items.AddValue("LiveWidth", LiveWidth);
            items.AddValue("LiveLoadBoussinesq", LiveLoadBoussinesq);
            items.AddValue("LiveLoad2", LiveLoad2);
            items.AddValue("LiveLoad2Offset", LiveLoad2Offset);
            items.AddValue("LiveLoad2Width", LiveLoad2Width);
            items.AddValue("LiveLoad2Boussinesq", LiveLoad2Boussinesq);
            items.AddValue("DeadLoad", DeadLoad);
            items.AddValue("DeadOffset", DeadOffset);
            items.AddValue("DeadWidth", DeadWidth);
            items.AddValue("DeadLoad2", DeadLoad2);
            items.AddValue("Dead2Offset", Dead2Offset);
            items.AddValue("Dead2Width", Dead2Width);
            items.AddValue("UniformLoad", UniformLoad);
            items.AddValue("HorizontalLoad", HorizontalLoad);
            items.AddValue("Water", Water);
            items.AddValue("ElevFront", ElevFront);
            items.AddValue("LpThickness", LpThickness);
            items.AddValue("LpWidthFront", LpWidthFront);
            items.AddValue("LpWidthRear", LpWidthRear);
            items.AddValue("ParapetWallHeight", ParapetWallHeight);
            items.AddValue("ParapetWallWidth", ParapetWallWidth);
            items.AddValue("ParapetWallDensity", ParapetWallDensity);
            items.AddValue("Rc", Rc);
            items.AddValue("MaxGridSpacing", MaxGridSpacing);
            items.AddValue("TopElevation", TopElevation);
            items.AddValue("BaseElevation", BaseElevation);
            items.AddValue("OverrideSpacing", OverrideSpacing);
            items.AddValue("MinLh", MinLh);
            items.AddValue("MinLen", MinLen);
            items.AddValue("Increment", Increment);
            items.AddValue("FixedLen", FixedLen);
            items.AddValue("MinEmbedmentLength", MinEmbedmentLength);
            items.AddValue("CapOffset", CapOffset);
            items.AddValue("DeadLoadEmbedment", DeadLoadEmbedment);
            items.AddValue("waterAboveFooting", waterAboveFooting);
            items.AddValue("BaseBlockOffset", BaseBlockOffset);
        }//End save object data
    }
}
