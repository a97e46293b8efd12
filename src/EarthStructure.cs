using System.Collections.Generic;

namespace CydaZo
{
    /// <summary>
    /// The data of a wall and its design results; WallStructure builds, copies, loads and saves it.
    /// </summary>
    public class EarthStructure
    {
        public Geometry Geometry;
        public GeometryPoints GeoPts;
        public Soils InternalSoil;
        public Soils ExternalSoil;
        public Soils FoundationSoil;
        public Soils SurchargeSoil;
        public Soils LevelingPadSoil;
        public Soils InFillSoil;
        public Soils DrainZoneSoil;
        /// <summary>
        /// A soil with every value zero.
        /// </summary>
        public Soils ZeroSoil;
        public LevelingPdTypes LevelingPad;
        public bool SelectFill;
        public bool CrushStoneOverBlock;

        public EarthPressure InternalEP;
        public EarthPressure ExternalEP;
        public EarthPressure ExternalEP_lvlpad;
        public EarthPressure SurchargeEP;

        /// <summary>
        /// Courses of the wall: [0] is the top course, [Count-1] the bottom one.
        /// </summary>
        public List<Row> WallRows;
        public List<SoilBlock> SoilBlocks;
        public List<SoilBlock> SoilBlocksLvlpad;
        public List<Reinforcing> Reinforcing;

        /// <summary>
        /// Height above the base up to which the wall acts as one gravity body (m).
        /// </summary>
        public double HingeHeight;
        public PointD CenterOfMass;
        public PointD CenterOfMassBlocks;
        public PointD CenterOfMassSoil;
        public PointD CenterOfMassSoilWedge;

        /// <summary>
        /// Required minimum factors of safety (IFoS, seisIFoS) and the computed ones (OFoS, seisOFoS).
        /// </summary>
        public FactorsOfSafety IFoS;
        public FactorsOfSafety seisIFoS;
        public FactorsOfSafety OFoS;
        public FactorsOfSafety seisOFoS;
        public Factors Factors;
        public Seismic Seismic;
        public Results ResultData;
        public Results ResultData_LvlPd;
        public TCalcMode CalcMode;
        public bool TopDesignCheck;
        public string BlkVendor = "";
        public string GrdVendor = "";
        /// <summary>
        /// Reinforced design: pullout of all the grids together, static and seismic (kN/m).
        /// </summary>
        public double TotalPullout, TotalPulloutS;
        /// <summary>
        /// LRFD bearing: factored capacity (Qn*) and applied pressure (*BearingLRFD_*) of the limit
        /// states, static and seismic (s), in kPa.
        /// </summary>
        public double QnS1b, QnService, QnsS1b;
        public double BearingLRFD_S1b, BearingLRFD_Service, sBearingLRFD_S1b, sBearingLRFD_Service;
    }
}
