using System;
using System.Collections.Generic;

namespace CydaZo
{
    /// <summary>
    /// The wall section a wall file holds: its design method and options, the wall (WallStructure)
    /// and, during a layout, the partial walls (WallStructures[k] holds rows 0..k).
    /// </summary>
    public class Section
    {
        public TDesignMethod DesignMethod;
        public WallStructure WallStructure;
        public List<WallStructure> WallStructures;
        /// <summary>
        /// True when the wall file asks for a gravity design, false for a reinforced one.
        /// </summary>
        public bool Gravity;
        /// <summary>
        /// Design the wall reinforced even where the gravity design passes.
        /// </summary>
        public bool ForceReinforcing;
        /// <summary>
        /// Stack code of the laid-out wall, set by the block system.
        /// </summary>
        public string BlockStackCode;
        /// <summary>
        /// The external pressure acts on a vertical plane up from the back of the base (or the
        /// end of the reinforcing) rather than from the back of the units at grade.
        /// </summary>
        public bool VertInterface;
        /// <summary>
        /// Take the earth pressure from the trial wedge search.
        /// </summary>
        public bool TrialWedge;
        /// <summary>
        /// NCMA: leave out the vertical component of the thrust on the facing.
        /// </summary>
        public bool NCMAVerticalForceZero;
        /// <summary>
        /// The external wall friction follows the backslope instead of the method's rule.
        /// </summary>
        public bool NCMAVerticalForceBeta;
        /// <summary>
        /// Leave out the vertical thrust on multi-depth units.
        /// </summary>
        public bool ZeroDelta;
        /// <summary>
        /// The wall has multi-depth units; the design sets it.
        /// </summary>
        public bool MultiDepth;
        /// <summary>
        /// Names of the grids the reinforced design took as primary, secondary and third.
        /// </summary>
        public string PrimaryGrid = "";
        public string SecondaryGrid = "";
        public string ThirdGrid = "";
        public Design Design;
        /// <summary>
        /// The block system laying the wall out (set by the main window before a layout).
        /// </summary>
        public Systems.BlockSystem BlockSystem;

        public Section()
        {
            DesignMethod = TDesignMethod.NCMA_09_3rd_Ed;
            WallStructure = new WallStructure();
            WallStructures = new List<WallStructure>();
            Gravity = true;
            BlockStackCode = "";
        }//End Create

        public Section(cSaveItems items) : this()
        {
            LoadObjectData(items);
        }//End Create

        /// <summary>
        /// Family of DesignMethod: AASHTO 2002, the LRFD methods of the AASHTO family, or NCMA.
        /// </summary>
        public TDesign DesignType
        {
            get
            {
                if (DesignMethod == TDesignMethod.AASHTO_2002)
                    return TDesign.AASHTO;
                if ((DesignMethod & TDesignMethod.gsAASHTO) > 0)
                    return TDesign.LRFD;
                return TDesign.NCMA;
            }
        }

        public void LoadObjectData(cSaveItems items)
        {
            if (items == null) return;
            DesignMethod = (TDesignMethod)Enum.Parse(typeof(TDesignMethod), items.GetEnumValue("DesignMethod", DesignMethod.ToString()));
            Gravity = items.GetValue("Gravity", true);
            ForceReinforcing = items.GetValue("ForceReinforcing", false);
            BlockStackCode = items.GetValue("BlockStackCode", "");
            VertInterface = items.GetValue("VertInterface", false);
            TrialWedge = items.GetValue("TrialWedge", false);
            NCMAVerticalForceZero = items.GetValue("NCMAVerticalForceZero", false);
            NCMAVerticalForceBeta = items.GetValue("NCMAVerticalForceBeta", false);
            ZeroDelta = items.GetValue("ZeroDelta", false);
            MultiDepth = items.GetValue("MultiDepth", false);
            // Loaded into a full new wall, so the parts the file does not hold are ready for a design.
            WallStructure = new WallStructure();
            WallStructure.LoadObjectData(items.GetObjectItems("WallStructure"));
            WallStructures = new List<WallStructure>();
            PrimaryGrid = items.GetValue("PrimaryGrid", "");
            SecondaryGrid = items.GetValue("SecondaryGrid", "");
            ThirdGrid = items.GetValue("ThirdGrid", "");
        }//End load object data

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            items.AddEnumValue("DesignMethod", DesignMethod.ToString());
            items.AddValue("Gravity", Gravity);
            items.AddValue("ForceReinforcing", ForceReinforcing);
            items.AddValue("BlockStackCode", BlockStackCode);
            items.AddValue("VertInterface", VertInterface);
            items.AddValue("TrialWedge", TrialWedge);
            items.AddValue("NCMAVerticalForceZero", NCMAVerticalForceZero);
            items.AddValue("NCMAVerticalForceBeta", NCMAVerticalForceBeta);
            items.AddValue("ZeroDelta", ZeroDelta);
            items.AddValue("MultiDepth", MultiDepth);
            WallStructure.SaveObjectData(items.AddObject("WallStructure"));
            items.AddValue("PrimaryGrid", PrimaryGrid);
            items.AddValue("SecondaryGrid", SecondaryGrid);
            items.AddValue("ThirdGrid", ThirdGrid);
        }//End save object data
    }
}
