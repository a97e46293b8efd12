/*
 * Extends Section with data for the simplified stiffness method. It holds one
 * WallStructureSStiffness, a list of further wall structures, stiffness, friction and Dtmax
 * values, and constants chosen by Util.EngUnits. The name and section constructors each build a
 * fresh WallStructureSStiffness. The copy constructor also builds a new wall from the source,
 * while Copy shares the source's wall reference. Saving and loading persist only the wall, under
 * the key "TheWall", and loading always starts an empty wall list.
 */
using System.Collections.Generic;

namespace CydaZo
{
    public class SectionSimplifiedStiffness : Section
    {
        public List<WallStructureSStiffness> WallStructuresStiffness;

        public double Sglobal { get; set; }
        //Added for Sc D1 and D2-fill
        public List<double> Slocal;
        public List<double> JtensileStiffness;

        public double Jave { get; set; }

        /// <summary>
        /// Returns one of two fixed values, chosen on every read by Util.EngUnits, so switching
        /// units changes the result without touching the section.
        /// </summary>
        public double Pa
        {
            get
            {
                if (Util.EngUnits) return 2.076358; 
                else return 101;
            }
        }//[kPa]
        public double Ff { get; set; } //[-]Frictionfactor
        public double Dmax { get; set; }
        public double Tmax { get; set; }

        public double Ka{ get; set; }
        public double Kavh { get; set; }
        public double Kabh { get; set; }

        public double Href
        {
            get
            {
                if (Util.EngUnits) return 19.685;
                else return 6;
            }
        } //[m]

        //added for Dtmaxcalc
        public List<double> PHIlocal;
        public double PHIfb { get; set; }
        public double PHIg { get; set; }
        public double PHIfs { get; set; }
        public double PHIc { get; set; }

        //local for DtmaxCalc
        public double zb { get; set; }
        /// <summary>
        /// Private and distinct from the public Ch below, which differs only in case and does not
        /// read it.
        /// </summary>
        double ch { get; set; }
        public double Dtmax { get; set; }

        //local for scCalcs
        public double alphi = 0.16;
        /// <summary>
        /// Like alphi above, these are public fields with default values that any caller can change
        /// per instance.
        /// </summary>
        public double beta = 0.26;
        public double a = 0.5;
        public double d = 0.4;
        public double eta = 0.57;
        public double kappa = 0.15;
        public double lamda = -16;
        public double y = 1.20;
        public double Dtmax0 = 0.12;

        public double Ch
        {
            get
            {
                if (Util.EngUnits) return 0.42;
                else
                {
                    return 0.4;
                }
            }

        }//[-]	takes into account the end mobilization of the wall friction for dead anchors.

        public WallStructureSStiffness WallStructureStiffness;

        #region Constructors

        /// <summary>
        /// Leaves WallStructureStiffness and WallStructuresStiffness null.
        /// </summary>
        public SectionSimplifiedStiffness()
        {
        }

        public SectionSimplifiedStiffness(string name)
            : base(name)
        {
            this.WallStructureStiffness = new WallStructureSStiffness();
            this.WallStructuresStiffness = new List<WallStructureSStiffness>();
        }

        public SectionSimplifiedStiffness(string name, SectionSimplifiedStiffness sectionStiffness) : base(name, sectionStiffness)
        {
            this.WallStructureStiffness = new WallStructureSStiffness(sectionStiffness, sectionStiffness.WallStructureStiffness);
            // Copies the list, not its elements, so both sections hold the same
            // WallStructureSStiffness objects. A null list on the source makes the List
            // constructor throw ArgumentNullException.
            this.WallStructuresStiffness = new List<WallStructureSStiffness>(sectionStiffness.WallStructuresStiffness);
        }

        public SectionSimplifiedStiffness(string name, Section section) : base(name, section)
        {
            // The wall is built from section and section.WallStructure, and the list starts empty
            // instead of copying any.
            this.WallStructureStiffness = new WallStructureSStiffness(section, section.WallStructure);
            this.WallStructuresStiffness = new List<WallStructureSStiffness>();
        }

        public SectionSimplifiedStiffness(Section section) : base(section)
        {
            this.WallStructureStiffness = new WallStructureSStiffness(section,section.WallStructure);
            this.WallStructuresStiffness = new List<WallStructureSStiffness>();
        }

        public void Copy(SectionSimplifiedStiffness sectionStiffness)
        {
            // The cast selects the Section overload; without it the call would bind to this method
            // again and recurse without end.
            Copy((Section)sectionStiffness);
            // The wall reference is shared with the source, unlike the copy constructor, which
            // builds a new one.
            this.WallStructureStiffness = sectionStiffness.WallStructureStiffness;
            this.WallStructuresStiffness = new List<WallStructureSStiffness>(sectionStiffness.WallStructuresStiffness);
        }

        public override void SetDeleted()
        {
            Deleted = true;
        }
        #endregion

        #region Save-Load

        /// <summary>
        /// Loads the stiffness wall structure and starts an empty list of wall structures for it.
        /// </summary>
        public SectionSimplifiedStiffness(cSaveItems items)
        {
            // LoadObjectData is sealed, so the virtual call made from this constructor always runs
            // this class's version.
            LoadObjectData(items);
        }

        public sealed override void LoadObjectData(cSaveItems items)
        {
            // Null items leave WallStructureStiffness and WallStructuresStiffness unset.
            if (items == null) return;
            // Reads the wall back from the "TheWall" entry written by SaveObjectData.
            this.WallStructureStiffness = new WallStructureSStiffness(items.GetObjectItems("TheWall"));
            this.WallStructuresStiffness = new List<WallStructureSStiffness>();
        }

        public override void SaveObjectData(cSaveItems items)
        {
            // Saves WallStructureStiffness under the key that LoadObjectData reads back.
            this.WallStructureStiffness.SaveObjectData(items.AddObject("TheWall"));
        }
        #endregion

        #region Defaults
        /// <summary>
        /// These three overrides only forward to Section and add no stiffness-specific defaults.
        /// </summary>
        public override void SaveDefaults(Section section)
        {
            base.SaveDefaults(section);
        }

        public override void ReadDefaults(Section section)
        {
            base.ReadDefaults(section);
        }

        public override void ReadDefaults(Section newSection, Section oldSection)
        {
            base.ReadDefaults(newSection, oldSection);
        }
        #endregion
    }
}
