/*
 * Holds process-wide static state that the rest of the program reads and writes: file and data
 * paths, license and vendor settings, block and grid catalogs, the current design objects, and
 * option flags and dimensions for the wall being designed. Every member is static, so any caller
 * sees whatever was last assigned, with no locking and no ordering between writers. Most lists and
 * object references start null and stay null until some other code assigns them, so a read before
 * loading must expect null. Nested classes collect trial-wedge flags and printable per-wedge
 * results, static and seismic, in shared lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Drawing;
using System.Windows.Forms;


namespace CydaZo
{
    /// <summary>
    /// Only static members are declared, so creating an instance gives nothing; all access goes
    /// through the type name.
    /// </summary>
    public class GlobalVar
    {
        public static bool LayoutMode { get; set; }

        /// <summary>
        /// Start of the lowercase Greek letters as a Unicode code point.
        /// GreekLetters is in the same alphabet order, so an index into that array can be added to
        /// this value.
        /// </summary>
        public static int GreekStart = 0x3B1;
        /// <summary>
        /// Subtracting this from a lowercase Greek code point gives the uppercase one, e.g. 0x3B1 -
        /// 32 = 0x391 for Alpha.
        /// </summary>
        public static int GreekCaseOffset = 32;
        /// <summary>
        /// Evaluates to 0x3B1 + 19 = 0x3C4; Tau is at index 18 in GreekLetters, and the extra one
        /// is the final-sigma shift described below.
        /// </summary>
        public static int Tau = GreekStart + 19;
        /// <summary>
        /// Names in alphabet order. For letters after Rho, the array index and the code point
        /// offset from GreekStart differ by one because of final sigma.
        /// </summary>
        public static string[] GreekLetters = new string[] { "Alpha", "Beta", "Gamma", "Delta", "Epsilon", "Zeta", "Eta", "Theta", "Iota", "Kappa", "Lambda", "Mu", "Nu", "Xi", "Omicron", "Pi", "Rho", "Sigma", "Tau", "Upsilon", "Phi", "Chi", "Psi", "Omega" };

        public static int Err = 0;
        /// <summary>
        /// These string properties have no initializer, so each is null until assigned; path joins
        /// or comparisons on them before setup must allow for that.
        /// </summary>
        public static string LicenseData { get; set; }
        public static string DefaultPath { get; set; }
        public static string DefaultDataPath { get; set; }
        public static string DefaultReinforcingDataPath { get; set; }
        public static string DefaultMainDataPath { get; set; }
        public static string LocalDataPath { get; set; }
        public static string LocalReinforcingDataPath { get; set; }
        public static string LocalMainDataPath { get; set; }
        public static string DataSource { get; set; }
        public static string defaultRegPath { get; set; }
        public static string defaultFileName { get; set; }
        public static string LicenseFile { get; set; }


        /// <summary>
        /// Starts at TBlockID.None, so code testing for a chosen vendor block sees "none" until one
        /// is set.
        /// </summary>
        public static TBlockID VendorBlockID = TBlockID.None;
        public static bool SkipLoadBlocks = false;
        public static bool SkipLoadGrids = false;
        public static bool ShowAllBlockChecks = false;
        public static bool IsSRW = false;
        public static string GridVendor = "Other";


        /// <summary>
        /// As a const, this value is copied into every caller when compiled, so changing it needs
        /// those callers rebuilt too.
        /// </summary>
        public const double Tolerance = 0.001d;
        /// <summary>
        /// The four version parts start at zero, and _version below stays null, until assigned.
        /// </summary>
        public static int VersionMajor = 0;
        public static int VersionMinor = 0;
        public static int VersionBuild = 0;
        public static int VersionRevision = 0;
        public static System.Version _version;
        public static string _Owner;
        public static string SoftwareVendor;
        public static string SubVendor;
        public static string BlockVendorKey;
        public static Vendor BlockVendor;
        public static System.Collections.Generic.List<Vendor> BlockVendors;
        public static System.Collections.Generic.List<Vendor> GeogridVendors;
        public static string HelpNamespace;
        public static string fname;
        public static double maxcoh;
        public static LevelingPdTypes LevelingPad;
        public static FailurePointData arc;
        public static System.Collections.Generic.List<Slices> compoundslicedata;
        public static System.Collections.Generic.List<Slices> globalslicedata;
        public static float FontSize;
        public static string helpProvider1_HelpNamespace;
        public static System.Drawing.PointF PanelSize;
       
        /// <summary>
        /// The file stream and writer start null and are shared by the whole process; nothing in
        /// this class opens, flushes or disposes them, so whoever opens them must close them.
        /// </summary>
        public static System.IO.FileStream fileOut = null;
        public static System.IO.StreamWriter sw = null;
       
        public static CydaZo.Preferences Preferences = null;

        
        /// <summary>
        /// The internal setter means only code in this assembly can replace the list, while any
        /// caller can still change its contents.
        /// </summary>
        public static System.Collections.Generic.List<BlockLabel> Blockslabels { get; internal set; }
        /// <summary>
        /// These catalog lists are null until loaded; calling Count or iterating before assignment
        /// throws NullReferenceException.
        /// </summary>
        public static System.Collections.Generic.List<BlockRec> AllBlocks = null;
        public static System.Collections.Generic.List<GridRec> AllGrids = null;
        public static System.Collections.Generic.List<ConnectionRec> AllConnections = null;
        public static System.Collections.Generic.List<ShearRec> AllShear = null;
        public static System.Collections.Generic.List<Vendor> AllVendors = null;
        public static System.Collections.Generic.List<WallBlocks> BlocksAvailable = null;
        public static System.Collections.Generic.List<WallBlocks> BlocksAvailableNoAT = null;
        public static System.Collections.Generic.List<Reinforcing> GridsAvailable = null;
        public static bool CheckTopOfWall { get; set; }

        /// <summary>
        /// The cap, face, base, trunk and anchor lists are separate null references, so filling one
        /// leaves the others null.
        /// </summary>
        public static System.Collections.Generic.List<WallBlocks> CapBlocks = null;
        public static System.Collections.Generic.List<WallBlocks> FaceBlocks = null;
        public static System.Collections.Generic.List<WallBlocks> BaseBlocks = null;
        public static System.Collections.Generic.List<WallBlocks> TrunkBlocks = null;
        public static System.Collections.Generic.List<WallBlocks> AnchorBlocks = null;


        public static System.Collections.Generic.List<WallBlocks> AllBlocksAvailable = null; // Holds all blocks in db
        public static System.Collections.Generic.List<Reinforcing> AllGridsAvailable = null; // Holds all grids in db

        /// <summary>
        /// The three design objects are independent; assigning one does not clear the others, so
        /// more than one can be non-null at once.
        /// </summary>
        public static Design GravityDesign = null;
        public static ReinforcedDesign ReinforcedDesign = null;
        public static SlopeDesign SlopeDesign = null;
 
        public static ProjectInfo Project = null;

        /// <summary>
        /// Gravity starts true, so a fresh session starts in gravity mode until changed.
        /// </summary>
        public static bool Gravity = true;
        public static double PlotScale = 1d;
        public static bool Disclaim = true;
        public static bool Global = true;
        public static bool Prel_Design = true;
        public static bool AdminMode = false;
        public static bool Calc_Levelpd = false;
        public static string Separater = "-";
        public static string tDefBlock = "";
        /// <summary>
        /// Both counters start at zero and are not reset by anything in this class.
        /// </summary>
        public static long _vposition = 0;
        public static int _countleft = 0;

        /// <summary>
        /// StackCode and FirstFace start as empty strings rather than null, so string operations on
        /// them are safe before a design sets them.
        /// </summary>
        public static string StackCode = "";
        public static bool UserStackCode = false;
        public static bool EndCaps = false;
        public static bool NoFines = false;
        public static double NoFinesLength = 0d;
        public static string FirstFace = "";
        public static double CapBlockHeight = 0d;
        public static double TopBlockHeight = 0d;
        public static double FaceBlockHeight = 0d;
        public static double FaceBlockWidth = 0d;
        public static double FacePadOffset = 0d;
        public static double SpacingGap = 0d;
        public static bool UpdateCap = false;
        public static bool SwapCorners = false;
        public static string DesignName = "";
        public static bool ForceTrialWedge = false;
        public static bool TripleBlock = false;
        /// <summary>
        /// Recomputed on every read by passing 62.4 through Util.pcf_kNm3; the literal is a float,
        /// so its float rounding is carried into the double result.
        /// </summary>
        public static double GammaWater
        {
            get { return Util.pcf_kNm3(62.4f); }
        }
        public static System.DateTime UpdateDate { get; set; }
        public static bool NoteOnReinforcementLengths { get; set; }
        public static bool OverrideNoteOnReinforcementLengths { get; set; }
        public static bool SeismicOn = false;
        public static bool BaseFriction = false;
        public static bool PrintColor = false;
        public static System.Collections.Generic.List<DSNLayerData> LayerData = null;
        public static bool Estimator = true;
        public static bool Designer = true;
        public static double DegSaturation = 1.0d;
        public static bool TrialWedge = false;
        public static bool NoteShow = true;
        /// <summary>
        /// Uses a property initializer, so it starts false without a backing field declared here.
        /// </summary>
        public static bool NoReinforcingMessage { get; set; } = false;

        /// <summary>
        /// Its constructor creates both lists empty; nothing keeps their counts equal, so code that
        /// pairs trialWedge[i] with TWRow[i] must add to both lists together.
        /// </summary>
        public class trialWedgeFlag
        {

            public List<bool> trialWedge;
            public List<string> TWRow;

            public trialWedgeFlag()
            {
                trialWedge = new List<bool>();
                TWRow = new List<string>(); 
            }

        }

        /// <summary>
        /// Same shape as trialWedgeFlag but a separate type, so the two sets of flags never share
        /// storage.
        /// </summary>
        public class TrialWedgeFlagExt
        {

            public List<bool> trialWedge;
            public List<string> TWRow;

            public TrialWedgeFlagExt()
            {
                trialWedge = new List<bool>();
                TWRow = new List<string>();
            }

        }
        /// <summary>
        /// One instance of each is created when GlobalVar is first used, and their lists persist
        /// for the process; nothing here clears them between designs.
        /// </summary>
        public static trialWedgeFlag trialWedge = new trialWedgeFlag();
        public static TrialWedgeFlagExt trialWedgeExt = new TrialWedgeFlagExt();

        /// <summary>
        /// Title, Internal, BaseDistance and YDistance are get-only, so they are fixed by the
        /// constructor, while TwDetails starts as an empty list and can be replaced.
        /// </summary>
        public class TrialWedgePrint
        {
         
            public string Title { get; }
            public string Internal { get; }
            public double BaseDistance { get; }
            public double YDistance { get; }
            public List<TrialWedgePrintDetails> TwDetails { get; set; }

            public TrialWedgePrint(string title, string internalData, double baseDistance, double yDistance)
            {
                Title = title;
                Internal = internalData;
                BaseDistance = baseDistance;
                YDistance = yDistance;
                TwDetails = new List<TrialWedgePrintDetails>();
            }

        }

        /// <summary>
        /// A mutable row of per-wedge numbers; the parameterless constructor leaves every value at
        /// 0 until set.
        /// </summary>
        public class TrialWedgePrintDetails
        {
            public int Wedge { get; set; }
            public double YDistance { get; set; }
            public double Rho { get; set; }
            public double W { get; set; }
            public double Length { get; set; }
            public double Qll { get; set; }
            public double Qll2 { get; set; }
            public double Dl { get; set; }
            public double Dl2 { get; set; }
            public double Fpa { get; set; }
            public double FpaS { get; set; }
            public double fpaS2 { get; set; }
            public double fpaSd { get; set; }
            public double fpaSd2 { get; set; }
            public double fpaSUniform { get; set; }
            public double fpaC { get; set; }
            public double FpaT { get; set; }
            public double FKa { get; set; }

            public TrialWedgePrintDetails() { }
        }


        /// <summary>
        /// TrialWedgeInternal starts as an empty list, but TrialWedgeExternal starts null, so
        /// adding to the external list before it is assigned throws.
        /// </summary>
        public static List<TrialWedgePrint> TrialWedgeInternal = new List<TrialWedgePrint>();
        public static List<TrialWedgePrint> TrialWedgeExternal;

        /// <summary>
        /// Seismic form of TrialWedgePrint, with rows that add Theta, Fpae and FKae to the static
        /// row's fields.
        /// </summary>
        public class TrialWedgePrintSeismic
        {

            public string Title { get; }
            public string Internal { get; }
            public double BaseDistance { get; }
            public double YDistance { get; }
            public List<TrialWedgePrintDetailsSeismic> TwDetailsSeismic { get; set; }

            public TrialWedgePrintSeismic(string title, string internalData, double baseDistance, double yDistance)
            {
                Title = title;
                Internal = internalData;
                BaseDistance = baseDistance;
                YDistance = yDistance;
                TwDetailsSeismic = new List<TrialWedgePrintDetailsSeismic>();
            }

        }

        public class TrialWedgePrintDetailsSeismic
        {
            public int Wedge { get; set; }
            public double YDistance { get; set; }
            public double Rho { get; set; }
            public double Theta { get; set; }
            public double W { get; set; }
            public double Length { get; set; }
            public double Qll { get; set; }
            public double Qll2 { get; set; }
            public double Dl { get; set; }
            public double Dl2 { get; set; }
            public double Fpa { get; set; }
            public double Fpae { get; set; }
            public double FpaS { get; set; }
            public double fpaS2 { get; set; }
            public double fpaSd { get; set; }
            public double fpaSd2 { get; set; }
            public double fpaSUniform { get; set; }
            public double fpaC { get; set; }
            public double FpaT { get; set; }
            public double FKa { get; set; }
            public double FKae { get; set; }

            public TrialWedgePrintDetailsSeismic() { }
        }

        /// <summary>
        /// As with the static lists, the internal seismic list starts empty and the external one
        /// starts null.
        /// </summary>
        public static List<TrialWedgePrintSeismic> TrialWedgeInternalSeismic = new List<TrialWedgePrintSeismic>();
        public static List<TrialWedgePrintSeismic> TrialWedgeExternalSeismic;

        public static bool PrintTrialWedge { get; set; }
        public static string DefaultProjectPath { get; set; }
        /// <summary>
        /// These doubles start at 0 and keep their last value across calls until overwritten.
        /// </summary>
        public static double global_rho { get; set; }
        public static double global_lf_p { get; set; }
        public static double global_local_Ka { get; set; }
        public static double global_local_Kae { get; set; }

        // Tracks unsaved (new) connections
        public static bool ConnectionNotSaved { get; internal set; } = false;

    }
}
