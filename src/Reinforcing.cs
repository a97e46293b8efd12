using System;
using System.Drawing;
using System.Reflection;

namespace CydaZo
{
    /// <summary>
    /// A geogrid: a catalogue grid record (strength, reduction factors, interaction coefficients,
    /// connection and shear records) or one layer of a reinforced wall with its design values.
    /// Forces are per metre of wall (kN/m), lengths m.
    /// </summary>
    public class Reinforcing
    {
        public string Name;
        public TReinTypes Reintype;
        public Vendor Vendor;
        public ConnectionRec ConnRec;
        public ShearRec ShearRec;
        public int Index;
        public bool Intermediate, IsOnBlockLayer;
        /// <summary>Front of the layer at the wall face; Y is measured up from the base.</summary>
        public PointF Origin;
        public double Lngth, Le, LeLocal, LeLocalInFront;

        /// <summary>Coverage ratio, interaction (pullout) and direct sliding coefficients, scale factor.</summary>
        public double Rc, Ci, Cd, Alpha;
        /// <summary>Ultimate strength and creep, durability and installation damage reduction factors.</summary>
        public double Tult_M, RFcr, RF_d, RF_id;
        public double Ltds, TAllow, STAllow;

        public double Tmax, Tmax_po, Tmax_cn, Tmax_Pa, Tmax_PaC, Tmax_Paw1, Tmax_Paw2, Tmax_Paw3, Tmax_Water;
        public double Tmax_Pasll, Tmax_Pasll2, Tmax_Pasdl, Tmax_Pqdl2, Tmax_PasUnformdl;
        public double TmaxCn_Pqll, TmaxCn_Pqll2, TmaxCn_Pqdl, TmaxCn_Pqdl2, TmaxCn_PqUnformdl, TmaxCn_PaC;
        public double Tult_Pasll, Tult_Pasll2, Tult_tn, Srs_tn, Srs_po, Srs_cn, Srt_po, Srt_cn;
        public double Pullout, SPullout, NormalPullout, LocalPullout, SpulloutIntermediate;
        public double Conn, SConn, Normal, CRu, CRru, CRcr;
        public double Ka, Pa, Pas, Pasd, PaExt, PqExt, PqdExt, PacExt, PqUniformExt;
        public double FDriving, FaceShear, NormalSliding, DepthExternal, FRresisting;
        public double VertSection, VertSectionInterm, VertCenter, VertCenterInterm, VertTop, VertBottom, VertTopInterm, VertBottomInterm;

        /// <summary>Computed factors of safety of this layer (internal sliding).</summary>
        public FactorsOfSafety OFoS, SeisOFoS;

        private static readonly FieldInfo[] Members = typeof(Reinforcing).GetFields(BindingFlags.Public | BindingFlags.Instance);

        /// <summary>Double members kept in the wall file, each under its own name.</summary>
        private static readonly string[] Saved = { "Lngth", "Le", "Rc", "Ci", "Cd", "Alpha", "Tult_M", "RFcr", "RF_d", "RF_id",
            "Ltds", "TAllow", "STAllow", "Tmax", "Tmax_po", "Pullout", "SPullout", "Conn", "SConn", "Normal" };

        public Reinforcing()
        {
            Name = "";
            Rc = RFcr = RF_d = RF_id = 1.0;
            Ci = Cd = Alpha = 0.8;
            OFoS = new FactorsOfSafety(false);
            SeisOFoS = new FactorsOfSafety(true);
        }//End Create

        /// <summary>
        /// Copies every value; the vendor, connection and shear records are shared, the factors of
        /// safety are new copies. A null source (no next grid) gives a new empty record.
        /// </summary>
        public Reinforcing(Reinforcing source) : this()
        {
            if (source == null) return;
            foreach (FieldInfo member in Members)
                member.SetValue(this, member.GetValue(source));
            OFoS = new FactorsOfSafety(source.OFoS);
            SeisOFoS = new FactorsOfSafety(source.SeisOFoS);
        }//End Create copy

        public Reinforcing(cSaveItems items) : this()
        {
            LoadObjectData(items);
        }//End Create

        /// <summary>
        /// The vendor is found by its saved name in GlobalVar.AllVendors; the connection and shear
        /// records come from the catalogue (Routines.UpdateReinforcing).
        /// </summary>
        public void LoadObjectData(cSaveItems items)
        {
            if (items == null) return;
            Name = items.GetValue("Name", Name);
            if (Enum.TryParse(items.GetEnumValue("Reintype", Reintype.ToString()), out TReinTypes reintype))
                Reintype = reintype;
            Index = items.GetValue("Index", Index);
            Intermediate = items.GetValue("Intermediate", Intermediate);
            IsOnBlockLayer = items.GetValue("IsOnBlockLayer", IsOnBlockLayer);
            Origin = new PointF((float)items.GetValue("OriginX", (double)Origin.X), (float)items.GetValue("OriginY", (double)Origin.Y));
            foreach (string key in Saved)
            {
                FieldInfo member = typeof(Reinforcing).GetField(key);
                member.SetValue(this, items.GetValue(key, (double)member.GetValue(this)));
            }
            OFoS.LoadObjectData(items.GetObjectItems("OFoS"));
            SeisOFoS.LoadObjectData(items.GetObjectItems("SeisOFoS"));

            string vendor = items.GetValue("Vendor", "");
            Vendor = GlobalVar.AllVendors?.Find(v => v.CompanyName == vendor);
            Routines.Routines.UpdateReinforcing(this);
        }//End LoadObjectData

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            items.AddValue("Name", Name);
            items.AddEnumValue("Reintype", Reintype.ToString());
            if (Vendor != null)
                items.AddValue("Vendor", Vendor.CompanyName);
            items.AddValue("Index", Index);
            items.AddValue("Intermediate", Intermediate);
            items.AddValue("IsOnBlockLayer", IsOnBlockLayer);
            items.AddValue("OriginX", (double)Origin.X);
            items.AddValue("OriginY", (double)Origin.Y);
            foreach (string key in Saved)
                items.AddValue(key, (double)typeof(Reinforcing).GetField(key).GetValue(this));
            OFoS.SaveObjectData(items.AddObject("OFoS"));
            SeisOFoS.SaveObjectData(items.AddObject("SeisOFoS"));
        }//End SaveObjectData
    }
}
