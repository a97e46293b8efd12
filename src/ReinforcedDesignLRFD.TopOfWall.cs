/*
 * Checks overturning for the wall above the first reinforcing layer by temporarily forcing the
 * global gravity flag on and shrinking the design height, running the full force and moment chain
 * in order, then restoring both values.
 */
#pragma warning disable 1591

namespace CydaZo
{
	public partial class ReinforcedDesignLRFD : ReinforcedDesign
	{
		#region Callable Subroutines

		#region Stability Analysis

		public override bool CalcStabilityOfTopOfWall()
		{
			var gravity = GlobalVar.Gravity;
            GlobalVar.Gravity = true;
            // Height of the segment above the first reinforcing element, e.g. Ht 6.0 with origin Y
            // 1.2 gives 4.8.
            double htTemp = WallStructure.Geometry.Ht - WallStructure.Reinforcing[0].Origin.Y;
            double tempDesignHt = WallStructure.Geometry.DesignHt;
            /* temporarily adjust the design height to the location of the top of wall for this stability calc */
            this.WallStructure.Geometry.DesignHt = htTemp;
            CalcGeometry(htTemp);
            CalcEarthForces(WallStructure);
            CalcWeights();
            CalcVerticals();
            CalcHorizontals();
            CalcCenterOfMassBlock();
            CalcCenterOfMassSoilWedge();
            CalcCenterOfMassSoil();
            CalcLengths();
            CalcLengthsCenter();
            CalcMoments();
            CalcMomentsCenter();
            SumForces();
            SumMoments();
            SumMomentsCenter();
            // Only the overturning outcome is returned.
            bool result = CalcOverturning();
            CalcEccentricity();

            // These restores run only if every call above returns normally.
            GlobalVar.Gravity = gravity;
            WallStructure.Geometry.DesignHt = tempDesignHt;
            return result;
		}

        #endregion

		#endregion
	}
}
