/*
 * Extends WallStructure with earth-pressure and factor objects for the simplified stiffness
 * analysis. Each constructor builds its EarthPressureSStiffness members from the given section,
 * passing false for InternalSStiffnessEp and true for the others, and copies FactorsStiffness from
 * a source factors object. Persistence, mechanical height and base shear defer to WallStructure,
 * and Copy adds the factors on top of the base copy. AddWallSection registers one instance in two
 * parallel lists.
 */
using System.Collections.Generic;


namespace CydaZo
{
    public class  WallStructureSStiffness : WallStructure
    {
               public EarthPressureSStiffness InternalSStiffnessEp;
        public EarthPressureSStiffness ExternalSStiffnessEp;
        //--------------------Add the external SStiffness Effective stress for Simplified 1.7a-----------------------/
        public EarthPressureSStiffness ExternalSStiffnessEp_LvlPad;  //added in 1.7a for the RV008C_EP - level pad area
        public EarthPressureSStiffness SurchargeStiffnessEP;
        public WallStructureSStiffness WallStructureStiffness;
        public FactorsStiffness FactorsStiffness;

        public WallStructureSStiffness() { }
        /// <summary>
        /// Builds a fresh structure at section index 0; sectionStiffness.WallStructureStiffness
        /// must already exist because its FactorsStiffness is copied.
        /// </summary>
        public WallStructureSStiffness(SectionSimplifiedStiffness sectionStiffness) : base(sectionStiffness)
        {
            SectionIdx = 0;
            InternalSStiffnessEp = new EarthPressureSStiffness(sectionStiffness, false);
            ExternalSStiffnessEp = new EarthPressureSStiffness(sectionStiffness, true);
            //adding external SStiffness effective for level pad pressures analysis--------------------2022.02.23.1.7a-----------
            ExternalSStiffnessEp_LvlPad = new EarthPressureSStiffness(sectionStiffness, true);

            SurchargeStiffnessEP = new EarthPressureSStiffness(sectionStiffness, true);
            FactorsStiffness = new FactorsStiffness(sectionStiffness.WallStructureStiffness.FactorsStiffness);//added 4.0.1
        }

        /// <summary>
        /// Earth-pressure members are built from the section together with the source structure,
        /// except SurchargeStiffnessEP, which is given this new instance instead.
        /// </summary>
        public WallStructureSStiffness(SectionSimplifiedStiffness sectionStiffness, WallStructureSStiffness wallStructureStiffness) : base(sectionStiffness, wallStructureStiffness)
        {
            InternalSStiffnessEp = new EarthPressureSStiffness(sectionStiffness, wallStructureStiffness, false);
            ExternalSStiffnessEp = new EarthPressureSStiffness(sectionStiffness, wallStructureStiffness, true);
            //adding external SStiffness effective for level pad pressures analysis--------------------2022.02.23.1.7a-----------
            ExternalSStiffnessEp_LvlPad = new EarthPressureSStiffness(sectionStiffness, wallStructureStiffness, true);

            SurchargeStiffnessEP = new EarthPressureSStiffness(sectionStiffness, this, true);
            FactorsStiffness = new FactorsStiffness(wallStructureStiffness.FactorsStiffness);//added 4.0.1

        }

        /// <summary>
        /// Builds the same members in the same way as the previous overload.
        /// </summary>
        public WallStructureSStiffness(SectionSimplifiedStiffness sectionStiffness, WallStructureSStiffness wallStructureStiffness, Geometry geom) : base(sectionStiffness, wallStructureStiffness)
        {
            InternalSStiffnessEp = new EarthPressureSStiffness(sectionStiffness, wallStructureStiffness, false);
            ExternalSStiffnessEp = new EarthPressureSStiffness(sectionStiffness, wallStructureStiffness, true);
            //adding external SStiffness effective for level pad pressures analysis--------------------2022.02.23.1.7a-----------
            ExternalSStiffnessEp_LvlPad = new EarthPressureSStiffness(sectionStiffness, wallStructureStiffness, true);

            SurchargeStiffnessEP = new EarthPressureSStiffness(sectionStiffness, this, true);
            FactorsStiffness = new FactorsStiffness(wallStructureStiffness.FactorsStiffness);//added 4.0.1
        }

        /// <summary>
        /// Built from plain Section and WallStructure objects: only the internal and external earth
        /// pressures are created, ExternalSStiffnessEp_LvlPad and SurchargeStiffnessEP stay null,
        /// and the factors come from wallStructure.Factors.
        /// </summary>
        public WallStructureSStiffness(Section section, WallStructure wallStructure) : base(section, wallStructure)
        {
            InternalSStiffnessEp = new EarthPressureSStiffness(section, wallStructure, false);
            ExternalSStiffnessEp = new EarthPressureSStiffness(section, wallStructure, true);
            FactorsStiffness = new FactorsStiffness(wallStructure.Factors);

        }

        /// <summary>
        /// Adds the given structure, not this instance, to both lists so the typed list and the
        /// general list stay in step; passing the same object twice adds it twice to each.
        /// </summary>
        public void AddWallSection(List<WallStructure> wallStructures, List<WallStructureSStiffness> wallStructuresStiffness, WallStructureSStiffness wallStructureStiffness)
        {
            wallStructuresStiffness.Add(wallStructureStiffness);
            wallStructures.Add(wallStructureStiffness);
        }

        /// <summary>
        /// Copies base data and factors only; the earth-pressure members are left as they are, and
        /// FactorsStiffness must be non-null on both objects.
        /// </summary>
        public void Copy(WallStructureSStiffness wallStructureStiffness)
        {
            base.Copy(wallStructureStiffness);
            FactorsStiffness.Copy(wallStructureStiffness.FactorsStiffness);
        }
        ~WallStructureSStiffness()
        {
        }
        /// <summary>
        /// Only restores saved data through the base class; none of the earth-pressure or factor
        /// members are created here, so they stay null.
        /// </summary>
        public WallStructureSStiffness(cSaveItems items)
        {
            LoadObjectData(items);
        }

        public sealed override void LoadObjectData(cSaveItems items)
        {
            base.LoadObjectData(items);
        }
        public override void SaveObjectData(cSaveItems items)
        {
            base.SaveObjectData(items);
        }
        public override double GetMechanicalHt()
        {
            return base.GetMechanicalHt();
        }

        public override double GetBaseShear(double normal)
        {
            return base.GetBaseShear(normal);
        }

    }
}
