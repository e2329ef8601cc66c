/*
 * Supplies per-edition settings for the app: one static string, AppSoulPushCourtName, selects the
 * edition, and most properties below switch on it to return that edition's names, store
 * identifiers, server page names, query fragments, colors, image files, notification settings and
 * subscription tags. No getter caches its result, so every read runs the switch again, and a
 * change to AppSoulPushCourtName shows up in every later read. Strings a caller has already stored
 * keep the edition they were read under. A value that matches none of the 26 PushName constants
 * falls to each switch's default, which in most properties is the string "JalvaNo". The class ends
 * with edition-independent keys, tags, content-kind codes, button labels, reply markers and push
 * template bodies.
 */
using System;

namespace DorvoTix
{
    /// <summary>
    /// Static only, with no constructor or instance state, so all code in the app reads one shared
    /// edition and one shared set of values. Because the non-const fields are public and writable,
    /// any caller can change them for everyone.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// A writable static field rather than a const, so it can be reassigned at run time and
        /// later readers see the new number. Nothing else in this class reads or derives from it.
        /// </summary>
        public static int AppVersion = 233;

        /// <summary>
        /// Set when the home page opens.
        /// </summary>
        public static bool IsFirstTimeExploring = false;

        /// <summary>
        /// The edition selector read by every switch and every comparison in this class. Matching
        /// is ordinal and case-sensitive, so it must equal one of the PushName constants exactly,
        /// spaces included: "JAMMU KASHMIR" matches but "JAMMUKASHMIR" or "calcutta" falls to every
        /// default. A null value also matches no case and takes the defaults, and every == test
        /// against it is false. Its initial value equals PushNameCALCUTTA. It is not const, so it
        /// can be set at startup or changed later, and each getter reads it afresh.
        /// </summary>
        public static string AppSoulPushCourtName = "CALCUTTA";
        /// <summary>
        /// These 26 constants are the only case labels the switches accept. They must stay const,
        /// because a case label needs a compile-time constant, and their values must stay distinct,
        /// because two equal values would give duplicate case labels and the class would not
        /// compile. To add an edition, add a constant here and a case to every switch below where
        /// the default branch is not the wanted result.
        /// </summary>
        public const String PushNameSUPREME = "SUPREME";
        public const String PushNameCRIMINAL = "CRIMINAL";
        public const String PushNameCIVIL = "CIVIL";
        /// <summary>
        /// SCT, like CRIMINAL and CIVIL, has its own colors and button images in later switches,
        /// but its court values are empty in AppFixedSelectedCourt and AppQueryAppenderCourt. The
        /// four editions at the end of the list also have empty court values.
        /// </summary>
        public const String PushNameSCT = "SCT";
        /// <summary>
        /// ALLAHABAD through ASSAMNE are 18 editions that share one title-bar color, the IndianRed
        /// border and the highcourt button images. Each of them has a non-empty fixed court and
        /// court query fragment.
        /// </summary>
        public const String PushNameALLAHABAD = "ALLAHABAD";
        public const String PushNameANDHRA = "ANDHRA";
        public const String PushNameBOMBAY = "BOMBAY";
        public const String PushNameCALCUTTA = "CALCUTTA";
        public const String PushNamePUNJAB = "PUNJAB";
        public const String PushNameDELHI = "DELHI";
        public const String PushNameGUJARAT = "GUJARAT";
        public const String PushNameHIMACHAL = "HIMACHAL";
        /// <summary>
        /// This constant and PushNameMADHYAPRADESH are the only ones containing a space.
        /// InternalDatabaseName, InternalAppName and YearlyPackageName return literals without the
        /// space for these two. AppFixedSelectedCourt and AppSelectedSubject return the constant
        /// itself, space included.
        /// </summary>
        public const String PushNameJAMMUKASHMIR = "JAMMU KASHMIR";
        public const String PushNameKARNATAKA = "KARNATAKA";
        public const String PushNameKERALA = "KERALA";
        public const String PushNameMADHYAPRADESH = "MADHYA PRADESH";
        public const String PushNameMADRAS = "MADRAS";
        public const String PushNameORISSA = "ORISSA";
        public const String PushNamePATNA = "PATNA";
        public const String PushNameRAJASTHAN = "RAJASTHAN";
        public const String PushNameSIKKIM = "SIKKIM";
        /// <summary>
        /// The lower-cased value is reused as a stem in later switches. For example, "assamne" is
        /// its subscription tag and "assamnehome.png" its home image.
        /// </summary>
        public const String PushNameASSAMNE = "ASSAMNE";
        /// <summary>
        /// CORPORATE, IPR, GST and CONSUMER are the editions for which TribunalLabelVisible is
        /// true. They also share one title-bar color, the LightGray border and the gicc button
        /// images.
        /// </summary>
        public const String PushNameCORPORATE= "CORPORATE";
        public const String PushNameIPR = "IPR";
        public const String PushNameGST = "GST";
        public const String PushNameCONSUMER = "CONSUMER";




        /// <summary>
        /// The result is a dotted, package-style identifier rather than a web address. Each of the
        /// 26 editions has a distinct identifier. An unmatched selector gets a fallback identifier
        /// of the same dotted shape instead of "JalvaNo".
        /// </summary>
        public static String PlayStoreUrl{
            
            get{
                // Most identifiers are a shared prefix, then the lower-cased edition name without
                // spaces, then "lr"; for example, CALCUTTA ends in "calcuttalr". SUPREME is the
                // one case without the "lr" ending.
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "com.lorvenex.dorvotix";
                    case PushNameCRIMINAL:
                        return "com.lorvenex.criminallr";
                    case PushNameCIVIL:
                        return "com.lorvenex.civillr";
                    case PushNameSCT:
                        return "com.lorvenex.sctlr";
                    case PushNameALLAHABAD:
                        return "com.lorvenex.allahabadlr";
                    case PushNameANDHRA:
                        return "com.lorvenex.andhralr";
                    case PushNameBOMBAY:
                        return "com.lorvenex.bombaylr";
                    case PushNameCALCUTTA:
                        return "com.lorvenex.calcuttalr";
                    case PushNamePUNJAB:
                        return "com.lorvenex.punjablr";
                    case PushNameDELHI:
                        return "com.lorvenex.delhilr";
                    case PushNameGUJARAT:
                        return "com.lorvenex.gujaratlr";
                    case PushNameHIMACHAL:
                        return "com.lorvenex.himachallr";
                    case PushNameJAMMUKASHMIR:
                        return "com.lorvenex.jammukashmirlr";
                    case PushNameKARNATAKA:
                        return "com.lorvenex.karnatakalr";
                    case PushNameKERALA:
                        return "com.lorvenex.keralalr";
                    case PushNameMADHYAPRADESH:
                        return "com.lorvenex.madhyapradeshlr";
                    case PushNameMADRAS:
                        return "com.lorvenex.madraslr";
                    case PushNameORISSA:
                        return "com.lorvenex.orissalr";
                    case PushNamePATNA:
                        return "com.lorvenex.patnalr";
                    case PushNameRAJASTHAN:
                        return "com.lorvenex.rajasthanlr";
                    case PushNameSIKKIM:
                        return "com.lorvenex.sikkimlr";
                    case PushNameASSAMNE:
                        return "com.lorvenex.assamnelr";
                    case PushNameCORPORATE:
                        return "com.lorvenex.corporatelr";
                    case PushNameIPR:
                        return "com.lorvenex.iprlr";
                    case PushNameGST:
                        return "com.lorvenex.gstlr";
                    case PushNameCONSUMER:
                        return "com.lorvenex.consumerlr";
                    default:
                        // Because the fallback has the same shape as a real identifier, a mistyped
                        // selector such as "calcutta" in lower case is not visible from this
                        // property alone. Check a property whose default is "JalvaNo" instead.
                        return "com.lorvenex.jalvano";
                }
            }
        }        



        /// <summary>
        /// The user-facing app name for each edition. Unknown names return "JalvaNo".
        /// </summary>
        public static String AppDisplayName
        {

            // Each name is written out in full, including combined jurisdictions such as the two
            // states for MADHYAPRADESH. The name cannot be derived from the push constant, so each
            // case has to be kept by hand.
            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "Supreme Court Law Reporter";
                    case PushNameCRIMINAL:
                        return "Indian Criminal Law Reporter";
                    case PushNameCIVIL:
                        return "Indian Civil Law Reporter";
                    case PushNameSCT:
                        return "Indian Service & Labour Reporter";
                    case PushNameALLAHABAD:
                        return "Allahabad Uttarakhand Legal Reports";
                    case PushNameANDHRA:
                        return "Andhra and Telangana Legal Reports";
                    case PushNameBOMBAY:
                        return "Bombay Legal Reports";
                    case PushNameCALCUTTA:
                        return "Calcutta Legal Reports";
                    case PushNamePUNJAB:
                        return "Punjab Haryana Legal Reports";
                    case PushNameDELHI:
                        return "Delhi Legal Reports";
                    case PushNameGUJARAT:
                        return "Gujarat Legal Reports";
                    case PushNameHIMACHAL:
                        return "Himachal Legal Reports";
                    case PushNameJAMMUKASHMIR:
                        return "Jammu Kashmir Legal Reports";
                    case PushNameKARNATAKA:
                        return "Karnataka Legal Reports";
                    case PushNameKERALA:
                        return "Kerala Legal Reports";
                    case PushNameMADHYAPRADESH:
                        return "Madhya Pradesh Chhattisgarh Legal Reports";
                    case PushNameMADRAS:
                        return "Madras Legal Reports";
                    case PushNameORISSA:
                        return "Orissa Legal Reports";
                    case PushNamePATNA:
                        return "Patna Jharkhand Legal Reports";
                    case PushNameRAJASTHAN:
                        return "Rajasthan Legal Reports";
                    case PushNameSIKKIM:
                        return "Sikkim Legal Reports";
                    case PushNameASSAMNE:
                        return "Assam & North East Legal Reports";
                    case PushNameCORPORATE:
                        return "Corporate And Recovery Legal Reports";
                    case PushNameIPR:
                        return "Intellectual Property Rights Legal Reports";
                    case PushNameGST:
                        return "GST Legal Reports";
                    case PushNameCONSUMER:
                        return "Consumer Legal Reports";
                    default:
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// The upper-case app key per edition. SUPREME returns "DORVOTIXAPP"; the others are the
        /// push name without spaces plus "APP".
        /// </summary>
        public static String InternalAppName
        {

            // For every known edition the result equals InternalDatabaseName plus "APP"; SUPREME
            // follows this rule too, with "DORVOTIX" as the stem in both properties. The default
            // does not: it is plain "JalvaNo" in both properties.
            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "DORVOTIXAPP";
                    case PushNameCRIMINAL:
                        return "CRIMINALAPP";
                    case PushNameCIVIL:
                        return "CIVILAPP";
                    case PushNameSCT:
                        return "SCTAPP";
                    case PushNameALLAHABAD:
                        return "ALLAHABADAPP";
                    case PushNameANDHRA:
                        return "ANDHRAAPP";
                    case PushNameBOMBAY:
                        return "BOMBAYAPP";
                    case PushNameCALCUTTA:
                        return "CALCUTTAAPP";
                    case PushNamePUNJAB:
                        return "PUNJABAPP";
                    case PushNameDELHI:
                        return "DELHIAPP";
                    case PushNameGUJARAT:
                        return "GUJARATAPP";
                    case PushNameHIMACHAL:
                        return "HIMACHALAPP";
                    case PushNameJAMMUKASHMIR:
                        return "JAMMUKASHMIRAPP";
                    case PushNameKARNATAKA:
                        return "KARNATAKAAPP";
                    case PushNameKERALA:
                        return "KERALAAPP";
                    case PushNameMADHYAPRADESH:
                        return "MADHYAPRADESHAPP";
                    case PushNameMADRAS:
                        return "MADRASAPP";
                    case PushNameORISSA:
                        return "ORISSAAPP";
                    case PushNamePATNA:
                        return "PATNAAPP";
                    case PushNameRAJASTHAN:
                        return "RAJASTHANAPP";
                    case PushNameSIKKIM:
                        return "SIKKIMAPP";
                    case PushNameASSAMNE:
                        return "ASSAMNEAPP";
                    case PushNameCORPORATE:
                        return "CORPORATEAPP";
                    case PushNameIPR:
                        return "IPRAPP";
                    case PushNameGST:
                        return "GSTAPP";
                    case PushNameCONSUMER:
                        return "CONSUMERAPP";
                    default:
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// For most editions the result is the push name itself. SUPREME maps to "DORVOTIX", and
        /// the two spaced names map to literals without the space. As a result, no known edition
        /// gets a result containing a space.
        /// </summary>
        public static String InternalDatabaseName
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    // SUPREME is the only edition whose stem differs from its push name.
                    // InternalAppName and YearlyPackageName use the same "DORVOTIX" stem.
                    case PushNameSUPREME:
                        return "DORVOTIX";
                    case PushNameCRIMINAL:
                        return PushNameCRIMINAL;
                    case PushNameCIVIL:
                        return PushNameCIVIL;
                    case PushNameSCT:
                        return PushNameSCT;
                    case PushNameALLAHABAD:
                        return PushNameALLAHABAD;
                    case PushNameANDHRA:
                        return PushNameANDHRA;
                    case PushNameBOMBAY:
                        return PushNameBOMBAY;
                    case PushNameCALCUTTA:
                        return PushNameCALCUTTA;
                    case PushNamePUNJAB:
                        return PushNamePUNJAB;
                    case PushNameDELHI:
                        return PushNameDELHI;
                    case PushNameGUJARAT:
                        return PushNameGUJARAT;
                    case PushNameHIMACHAL:
                        return PushNameHIMACHAL;
                    case PushNameJAMMUKASHMIR:
                        // A literal is used here because PushNameJAMMUKASHMIR contains a space.
                        // The same holds for the MADHYAPRADESH case below.
                        return "JAMMUKASHMIR";
                    case PushNameKARNATAKA:
                        return PushNameKARNATAKA;
                    case PushNameKERALA:
                        return PushNameKERALA;
                    case PushNameMADHYAPRADESH:
                        return "MADHYAPRADESH";
                    case PushNameMADRAS:
                        return PushNameMADRAS;
                    case PushNameORISSA:
                        return PushNameORISSA;
                    case PushNamePATNA:
                        return PushNamePATNA;
                    case PushNameRAJASTHAN:
                        return PushNameRAJASTHAN;
                    case PushNameSIKKIM:
                        return PushNameSIKKIM;
                    case PushNameASSAMNE:
                        return PushNameASSAMNE;
                    case PushNameCORPORATE:
                        return PushNameCORPORATE;
                    case PushNameIPR:
                        return PushNameIPR;
                    case PushNameGST:
                        return PushNameGST;
                    case PushNameCONSUMER:
                        return PushNameCONSUMER;
                    default:
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// Gives the page name that HELP_PAGE_URL appends to its base address, used there verbatim.
        /// Casing differs between cases: SUPREME is all lower case, CRIMINAL ends in "help", and
        /// the rest end in "Help". Keep each spelling exactly as written.
        /// </summary>
        public static String AppHelpFileName
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "dorvotixhelp.aspx";
                    case PushNameCRIMINAL:
                        return "CRIMINALhelp.aspx";
                    case PushNameCIVIL:
                        return "CIVILHelp.aspx";
                    case PushNameSCT:
                        return "SCTHelp.aspx";
                    case PushNameALLAHABAD:
                        return "ALLAHABADHelp.aspx";
                    case PushNameANDHRA:
                        return "ANDHRAHelp.aspx";
                    case PushNameBOMBAY:
                        return "BOMBAYHelp.aspx";
                    case PushNameCALCUTTA:
                        return "CALCUTTAHelp.aspx";
                    case PushNamePUNJAB:
                        return "PUNJABHelp.aspx";
                    case PushNameDELHI:
                        return "DELHIHelp.aspx";
                    case PushNameGUJARAT:
                        return "GUJARATHelp.aspx";
                    case PushNameHIMACHAL:
                        return "HIMACHALHelp.aspx";
                    case PushNameJAMMUKASHMIR:
                        return "JAMMUKASHMIRHelp.aspx";
                    case PushNameKARNATAKA:
                        return "KARNATAKAHelp.aspx";
                    case PushNameKERALA:
                        return "KERALAHelp.aspx";
                    case PushNameMADHYAPRADESH:
                        return "MADHYAPRADESHHelp.aspx";
                    case PushNameMADRAS:
                        return "MADRASHelp.aspx";
                    case PushNameORISSA:
                        return "ORISSAHelp.aspx";
                    case PushNamePATNA:
                        return "PATNAHelp.aspx";
                    case PushNameRAJASTHAN:
                        return "RAJASTHANHelp.aspx";
                    case PushNameSIKKIM:
                        return "SIKKIMHelp.aspx";
                    case PushNameASSAMNE:
                        return "ASSAMNEHelp.aspx";
                    case PushNameCORPORATE:
                        return "CORPORATEHelp.aspx";
                    case PushNameIPR:
                        return "IPRHelp.aspx";
                    case PushNameGST:
                        return "GSTHelp.aspx";
                    case PushNameCONSUMER:
                        return "CONSUMERHelp.aspx";
                    default:
                        // The fallback has no ".aspx" suffix, so for an unknown edition
                        // HELP_PAGE_URL ends in "JalvaNo".
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// Returns the court fixed for the edition. Seven editions return an empty string:
        /// CRIMINAL, CIVIL, SCT, CORPORATE, IPR, GST and CONSUMER. These are exactly the ones for
        /// which CourtGridVisible is true. The 18 editions ALLAHABAD to ASSAMNE return their push
        /// name with any space kept, and SUPREME returns the mixed-case "Supreme".
        /// </summary>
        public static String AppFixedSelectedCourt
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "Supreme";
                    case PushNameCRIMINAL:
                        // An empty string rather than null, so length checks and string
                        // comparisons on the result never meet null for a known edition. Only the
                        // unknown default returns the non-empty "JalvaNo".
                        return "";
                    case PushNameCIVIL:
                        return "";
                    case PushNameSCT:
                        return "";
                    case PushNameALLAHABAD:
                        return PushNameALLAHABAD;
                    case PushNameANDHRA:
                        return PushNameANDHRA;
                    case PushNameBOMBAY:
                        return PushNameBOMBAY;
                    case PushNameCALCUTTA:
                        return PushNameCALCUTTA;
                    case PushNamePUNJAB:
                        return PushNamePUNJAB;
                    case PushNameDELHI:
                        return PushNameDELHI;
                    case PushNameGUJARAT:
                        return PushNameGUJARAT;
                    case PushNameHIMACHAL:
                        return PushNameHIMACHAL;
                    case PushNameJAMMUKASHMIR:
                        return PushNameJAMMUKASHMIR;
                    case PushNameKARNATAKA:
                        return PushNameKARNATAKA;
                    case PushNameKERALA:
                        return PushNameKERALA;
                    case PushNameMADHYAPRADESH:
                        return PushNameMADHYAPRADESH;
                    case PushNameMADRAS:
                        return PushNameMADRAS;
                    case PushNameORISSA:
                        return PushNameORISSA;
                    case PushNamePATNA:
                        return PushNamePATNA;
                    case PushNameRAJASTHAN:
                        return PushNameRAJASTHAN;
                    case PushNameSIKKIM:
                        return PushNameSIKKIM;
                    case PushNameASSAMNE:
                        return PushNameASSAMNE;
                    case PushNameCORPORATE:
                        return "";
                    case PushNameIPR:
                        return "";
                    case PushNameGST:
                        return "";
                    case PushNameCONSUMER:
                        return "";
                    default:
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// Unlike AppFixedSelectedCourt, no case here is empty. CIVIL widens to "CIVIL RENT", GST
        /// maps to "GSTAX" and SUPREME to the mixed-case "Supreme". Every other edition returns its
        /// push name unchanged, spaces included.
        /// </summary>
        public static String AppSelectedSubject
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "Supreme";
                    case PushNameCRIMINAL:
                        return PushNameCRIMINAL;
                    case PushNameCIVIL:
                        return "CIVIL RENT";
                    case PushNameSCT:
                        return PushNameSCT;
                    case PushNameALLAHABAD:
                        return PushNameALLAHABAD;
                    case PushNameANDHRA:
                        return PushNameANDHRA;
                    case PushNameBOMBAY:
                        return PushNameBOMBAY;
                    case PushNameCALCUTTA:
                        return PushNameCALCUTTA;
                    case PushNamePUNJAB:
                        return PushNamePUNJAB;
                    case PushNameDELHI:
                        return PushNameDELHI;
                    case PushNameGUJARAT:
                        return PushNameGUJARAT;
                    case PushNameHIMACHAL:
                        return PushNameHIMACHAL;
                    case PushNameJAMMUKASHMIR:
                        return PushNameJAMMUKASHMIR;
                    case PushNameKARNATAKA:
                        return PushNameKARNATAKA;
                    case PushNameKERALA:
                        return PushNameKERALA;
                    case PushNameMADHYAPRADESH:
                        return PushNameMADHYAPRADESH;
                    case PushNameMADRAS:
                        return PushNameMADRAS;
                    case PushNameORISSA:
                        return PushNameORISSA;
                    case PushNamePATNA:
                        return PushNamePATNA;
                    case PushNameRAJASTHAN:
                        return PushNameRAJASTHAN;
                    case PushNameSIKKIM:
                        return PushNameSIKKIM;
                    case PushNameASSAMNE:
                        return PushNameASSAMNE;
                    case PushNameCORPORATE:
                        return PushNameCORPORATE;
                    case PushNameIPR:
                        return PushNameIPR;
                    case PushNameGST:
                        return "GSTAX";
                    case PushNameCONSUMER:
                        return PushNameCONSUMER;
                    default:
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// Each case returns a ready-made fragment: one or more single-quoted names in parentheses,
        /// separated by spaces, then ":Court " with a trailing space. The trailing space lets the
        /// fragment be joined directly before more query text; "('BOMBAY'):Court " followed by "x"
        /// gives "('BOMBAY'):Court x". The seven editions with CourtGridVisible true return an
        /// empty string, so putting their fragment in front adds nothing.
        /// </summary>
        public static String AppQueryAppenderCourt
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    // The quoted name is the mixed-case "Supreme", the same text
                    // AppFixedSelectedCourt returns for this edition.
                    case PushNameSUPREME:
                        return "('Supreme'):Court ";
                    case PushNameCRIMINAL:
                        return "";
                    case PushNameCIVIL:
                        return "";
                    case PushNameSCT:
                        return "";
                    case PushNameALLAHABAD:
                        // A combined jurisdiction lists each name as its own quoted value inside
                        // one pair of parentheses. ANDHRA, MADHYAPRADESH, PATNA and ASSAMNE are
                        // built the same way.
                        return "('ALLAHABAD' 'Uttarakhand'):Court ";
                    case PushNameANDHRA:
                        return "('ANDHRA' 'Telangana'):Court ";
                    case PushNameBOMBAY:
                        return "('BOMBAY'):Court ";
                    case PushNameCALCUTTA:
                        return "('CALCUTTA'):Court ";
                    case PushNamePUNJAB:
                        return "('PUNJAB'):Court ";
                    case PushNameDELHI:
                        return "('DELHI'):Court ";
                    case PushNameGUJARAT:
                        return "('GUJARAT'):Court ";
                    case PushNameHIMACHAL:
                        return "('HIMACHAL'):Court ";
                    case PushNameJAMMUKASHMIR:
                        // Only 'KASHMIR' is listed here, not the push name with its space.
                        return "('KASHMIR'):Court ";
                    case PushNameKARNATAKA:
                        return "('KARNATAKA'):Court ";
                    case PushNameKERALA:
                        return "('KERALA'):Court ";
                    case PushNameMADHYAPRADESH:
                        // The single quotes keep 'MADHYA PRADESH' together as one value, even
                        // though it contains the same kind of space that separates the values.
                        return "('MADHYA PRADESH' 'Chhattisgarh'):Court ";
                    case PushNameMADRAS:
                        return "('MADRAS'):Court ";
                    case PushNameORISSA:
                        return "('ORISSA'):Court ";
                    case PushNamePATNA:
                        return "('PATNA' 'Jharkhand'):Court ";
                    case PushNameRAJASTHAN:
                        return "('RAJASTHAN'):Court ";
                    case PushNameSIKKIM:
                        return "('SIKKIM'):Court ";
                    case PushNameASSAMNE:
                        // The widest fragment, with five quoted names. None of them is the push
                        // name ASSAMNE itself.
                        return "('MEGHALAYA' 'MANIPUR' 'TRIPURA' 'GAUHATI' 'Assam'):Court ";
                    case PushNameCORPORATE:
                        return "";
                    case PushNameIPR:
                        return "";
                    case PushNameGST:
                        return "";
                    case PushNameCONSUMER:
                        return "";
                    default:
                        // Unlike the empty cases, an unknown edition returns "JalvaNo", which does
                        // not have the fragment's shape. Putting it in front of query text would
                        // add that word.
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// True for exactly seven editions: CIVIL, CRIMINAL, CORPORATE, CONSUMER, IPR, GST and SCT.
        /// It is false for SUPREME, for ALLAHABAD to ASSAMNE, and for any unknown or null selector,
        /// because string == is an ordinal comparison that is false against null.
        /// </summary>
        public static bool CourtGridVisible
            {
            get
                {
                // The seven names here must stay the same as the list in SubjectGridVisible. They
                // also match the cases that return "" in AppFixedSelectedCourt and
                // AppQueryAppenderCourt.
                return (AppSoulPushCourtName == PushNameCIVIL || AppSoulPushCourtName == PushNameCRIMINAL || 
                          AppSoulPushCourtName == PushNameCORPORATE || AppSoulPushCourtName == PushNameCONSUMER ||
                          AppSoulPushCourtName == PushNameIPR || AppSoulPushCourtName == PushNameGST ||
                          AppSoulPushCourtName == PushNameSCT);
                }
            }


        /// <summary>
        /// The exact negation of CourtGridVisible over the same seven names, so exactly one of the
        /// two properties is true for any selector. For an unknown edition or null, this one is the
        /// true one. If either list is edited alone, the two properties stop being exact opposites.
        /// </summary>
        public static bool SubjectGridVisible
        {
            get
            {
                return !(AppSoulPushCourtName == PushNameCIVIL ||
                          AppSoulPushCourtName == PushNameCRIMINAL ||
                          AppSoulPushCourtName == PushNameCORPORATE || 
                          AppSoulPushCourtName == PushNameCONSUMER ||
                          AppSoulPushCourtName == PushNameIPR || 
                          AppSoulPushCourtName == PushNameGST ||
                          AppSoulPushCourtName == PushNameSCT);
            }
        }



        /// <summary>
        /// The wording differs from AppDisplayName. CRIMINAL, CIVIL and SCT add "from 1950", most
        /// single courts add "High Court", and combined jurisdictions list their parts without it.
        /// Keep these strings separate from the display names; they are not derived from them.
        /// </summary>
        public static String AppSearchHeader
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "Supreme Court Of India";
                    case PushNameCRIMINAL:
                        return "Criminal Cases from 1950";
                    case PushNameCIVIL:
                        return "Civil Cases from 1950";
                    case PushNameSCT:
                        return "Service Cases from 1950";
                    case PushNameALLAHABAD:
                        return "Allahabad Uttarakhand";
                    case PushNameANDHRA:
                        return "Andhra Pradesh Telengana";
                    case PushNameBOMBAY:
                        return "Bombay High Court";
                    case PushNameCALCUTTA:
                        return "Calcutta High Court";
                    case PushNamePUNJAB:
                        return "Punjab Haryana";
                    case PushNameDELHI:
                        return "Delhi High Court";
                    case PushNameGUJARAT:
                        return "Gujarat High Court";
                    case PushNameHIMACHAL:
                        return "Himachal Pradesh High Court";
                    case PushNameJAMMUKASHMIR:
                        return "Jammu Kashmir";
                    case PushNameKARNATAKA:
                        return "Karnataka High Court";
                    case PushNameKERALA:
                        return "Kerala High Court";
                    case PushNameMADHYAPRADESH:
                        return "Madhya Pradesh Chhattisgarh";
                    case PushNameMADRAS:
                        return "Madras High Court";
                    case PushNameORISSA:
                        return "Orissa High Court";
                    case PushNamePATNA:
                        return "Patna Jharkhand";
                    case PushNameRAJASTHAN:
                        return "Rajasthan High Court";
                    case PushNameSIKKIM:
                        return "Sikkim High Court";
                    case PushNameASSAMNE:
                        return "Assam North East";
                    case PushNameCORPORATE:
                        return "Corporate & Recovery Reports";
                    case PushNameIPR:
                        return "Intellatual Property Rights";
                    case PushNameGST:
                        return "GST Legal Reports";
                    case PushNameCONSUMER:
                        return "Consumer Legal Reports";
                    default:
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// True only for CORPORATE, CONSUMER, IPR and GST, which are a subset of the seven
        /// CourtGridVisible editions. CIVIL, CRIMINAL and SCT therefore get the court grid but not
        /// this label. Unknown and null selectors give false.
        /// </summary>
        public static bool TribunalLabelVisible
        {

            get
            {
                return (AppSoulPushCourtName == PushNameCORPORATE || AppSoulPushCourtName == PushNameCONSUMER ||
                        AppSoulPushCourtName == PushNameIPR || AppSoulPushCourtName == PushNameGST);
            }
        }




        /// <summary>
        /// Every edition except CORPORATE and CONSUMER returns "NA", including IPR and GST, for
        /// which TribunalLabelVisible is true. The unknown default returns "JalvaNo" instead of
        /// "NA".
        /// </summary>
        public static String NationalTribunalFullName
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "NA";
                    case PushNameCRIMINAL:
                        return "NA";
                    case PushNameCIVIL:
                        return "NA";
                    case PushNameSCT:
                        return "NA";
                    case PushNameALLAHABAD:
                        return "NA";
                    case PushNameANDHRA:
                        return "NA";
                    case PushNameBOMBAY:
                        return "NA";
                    case PushNameCALCUTTA:
                        return "NA";
                    case PushNamePUNJAB:
                        return "NA";
                    case PushNameDELHI:
                        return "NA";
                    case PushNameGUJARAT:
                        return "NA";
                    case PushNameHIMACHAL:
                        return "NA";
                    case PushNameJAMMUKASHMIR:
                        return "NA";
                    case PushNameKARNATAKA:
                        return "NA";
                    case PushNameKERALA:
                        return "NA";
                    case PushNameMADHYAPRADESH:
                        return "NA";
                    case PushNameMADRAS:
                        return "NA";
                    case PushNameORISSA:
                        return "NA";
                    case PushNamePATNA:
                        return "NA";
                    case PushNameRAJASTHAN:
                        return "NA";
                    case PushNameSIKKIM:
                        return "NA";
                    case PushNameASSAMNE:
                        return "NA";
                    // One of only two editions with a real tribunal name.
                    // NationalTribunalShortName gives the abbreviation "NCLAT" for it.
                    case PushNameCORPORATE:
                        return "NATIONAL COMPANY LAW APPELLATE TRIBUNAL";
                    case PushNameIPR:
                        return "NA";
                    case PushNameGST:
                        return "NA";
                    case PushNameCONSUMER:
                        return "National Consumer";
                    default:
                        return "JalvaNo";
                }
            }
        }

        /// <summary>
        /// Matches the full-name property for most editions. The exceptions: CORPORATE shortens to
        /// "NCLAT", CONSUMER returns the same text in both properties, and IPR and GST return an
        /// empty string here where the full name is "NA". A caller that tests only for "NA" will
        /// therefore treat IPR and GST differently in the two properties.
        /// </summary>
        public static String NationalTribunalShortName
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "NA";
                    case PushNameCRIMINAL:
                        return "NA";
                    case PushNameCIVIL:
                        return "NA";
                    case PushNameSCT:
                        return "NA";
                    case PushNameALLAHABAD:
                        return "NA";
                    case PushNameANDHRA:
                        return "NA";
                    case PushNameBOMBAY:
                        return "NA";
                    case PushNameCALCUTTA:
                        return "NA";
                    case PushNamePUNJAB:
                        return "NA";
                    case PushNameDELHI:
                        return "NA";
                    case PushNameGUJARAT:
                        return "NA";
                    case PushNameHIMACHAL:
                        return "NA";
                    case PushNameJAMMUKASHMIR:
                        return "NA";
                    case PushNameKARNATAKA:
                        return "NA";
                    case PushNameKERALA:
                        return "NA";
                    case PushNameMADHYAPRADESH:
                        return "NA";
                    case PushNameMADRAS:
                        return "NA";
                    case PushNameORISSA:
                        return "NA";
                    case PushNamePATNA:
                        return "NA";
                    case PushNameRAJASTHAN:
                        return "NA";
                    case PushNameSIKKIM:
                        return "NA";
                    case PushNameASSAMNE:
                        return "NA";
                    case PushNameCORPORATE:
                        return "NCLAT";
                    case PushNameIPR:
                        return "";
                    case PushNameGST:
                        return "";
                    case PushNameCONSUMER:
                        return "National Consumer";
                    default:
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// Apart from SUPREME, each known edition gets InternalDatabaseName plus ".LR.YEARLY"; for
        /// example, KERALA gives "KERALA.LR.YEARLY" and the spaced MADHYA PRADESH gives
        /// "MADHYAPRADESH.LR.YEARLY". SUPREME uses the single token "DORVOTIXYEARLY", with no dots.
        /// </summary>
        public static String YearlyPackageName
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "DORVOTIXYEARLY";
                    case PushNameCRIMINAL:
                        return "CRIMINAL.LR.YEARLY";
                    case PushNameCIVIL:
                        return "CIVIL.LR.YEARLY";
                    case PushNameSCT:
                        return "SCT.LR.YEARLY";
                    case PushNameALLAHABAD:
                        return "ALLAHABAD.LR.YEARLY";
                    case PushNameANDHRA:
                        return "ANDHRA.LR.YEARLY";
                    case PushNameBOMBAY:
                        return "BOMBAY.LR.YEARLY";
                    case PushNameCALCUTTA:
                        return "CALCUTTA.LR.YEARLY";
                    case PushNamePUNJAB:
                        return "PUNJAB.LR.YEARLY";
                    case PushNameDELHI:
                        return "DELHI.LR.YEARLY";
                    case PushNameGUJARAT:
                        return "GUJARAT.LR.YEARLY";
                    case PushNameHIMACHAL:
                        return "HIMACHAL.LR.YEARLY";
                    case PushNameJAMMUKASHMIR:
                        return "JAMMUKASHMIR.LR.YEARLY";
                    case PushNameKARNATAKA:
                        return "KARNATAKA.LR.YEARLY";
                    case PushNameKERALA:
                        return "KERALA.LR.YEARLY";
                    case PushNameMADHYAPRADESH:
                        return "MADHYAPRADESH.LR.YEARLY";
                    case PushNameMADRAS:
                        return "MADRAS.LR.YEARLY";
                    case PushNameORISSA:
                        return "ORISSA.LR.YEARLY";
                    case PushNamePATNA:
                        return "PATNA.LR.YEARLY";
                    case PushNameRAJASTHAN:
                        return "RAJASTHAN.LR.YEARLY";
                    case PushNameSIKKIM:
                        return "SIKKIM.LR.YEARLY";
                    case PushNameASSAMNE:
                        return "ASSAMNE.LR.YEARLY";
                    case PushNameCORPORATE:
                        return "CORPORATE.LR.YEARLY";
                    case PushNameIPR:
                        return "IPR.LR.YEARLY";
                    case PushNameGST:
                        return "GST.LR.YEARLY";
                    case PushNameCONSUMER:
                        return "CONSUMER.LR.YEARLY";
                    default:
                        return "JalvaNo";
                }
            }
        }


        /// <summary>
        /// The property type is System.Drawing.Color, while each case builds a Xamarin.Forms.Color
        /// with FromHex. Every return therefore goes through the conversion between the two types,
        /// and a new value is made on each read. SUPREME, CRIMINAL, CIVIL and SCT each have their
        /// own color, ALLAHABAD to ASSAMNE share one, and the four tribunal-label editions share
        /// another.
        /// </summary>
        public static System.Drawing.Color TitleBarBackgroundColor
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return Xamarin.Forms.Color.FromHex("#64463c");
                    case PushNameCRIMINAL:
                        return Xamarin.Forms.Color.FromHex("#ff1616");
                    case PushNameCIVIL:
                        return Xamarin.Forms.Color.FromHex("#0f8d27");
                    case PushNameSCT:
                        return Xamarin.Forms.Color.FromHex("#06327d");
                    case PushNameALLAHABAD:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameANDHRA:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameBOMBAY:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameCALCUTTA:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNamePUNJAB:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameDELHI:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameGUJARAT:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameHIMACHAL:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameJAMMUKASHMIR:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameKARNATAKA:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameKERALA:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameMADHYAPRADESH:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameMADRAS:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameORISSA:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNamePATNA:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameRAJASTHAN:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameSIKKIM:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameASSAMNE:
                        return Xamarin.Forms.Color.FromHex("#f46530");
                    case PushNameCORPORATE:
                        return Xamarin.Forms.Color.FromHex("#A9A9A9");
                    case PushNameIPR:
                        return Xamarin.Forms.Color.FromHex("#A9A9A9");
                    case PushNameGST:
                        return Xamarin.Forms.Color.FromHex("#A9A9A9");
                    case PushNameCONSUMER:
                        return Xamarin.Forms.Color.FromHex("#A9A9A9");
                    default:
                        // BorderOutlineColor uses this same hex value as its default, so an
                        // unknown edition gets matching title and border colors.
                        return Xamarin.Forms.Color.FromHex("#B9770E");
                }
            }
        }


        /// <summary>
        /// Returns a full web address for each edition: a fixed base path plus a page named "pack",
        /// then InternalAppName, then ".aspx". SUPREME is the exception, using a lower-case
        /// dorvotix page. The address is not built from other properties, so changing the base path
        /// means editing all 26 cases.
        /// </summary>
        public static string PACKAGE_YEARLY_API_URL
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "https://www.legalreports.example/megadigest/packdorvotix.aspx";
                    case PushNameCRIMINAL:
                        return "https://www.legalreports.example/megadigest/packCRIMINALAPP.aspx";
                    case PushNameCIVIL:
                        return "https://www.legalreports.example/megadigest/packCIVILAPP.aspx";
                    case PushNameSCT:
                        return "https://www.legalreports.example/megadigest/packSCTAPP.aspx";
                    case PushNameALLAHABAD:
                        return "https://www.legalreports.example/megadigest/packALLAHABADAPP.aspx";
                    case PushNameANDHRA:
                        return "https://www.legalreports.example/megadigest/packANDHRAAPP.aspx";
                    case PushNameBOMBAY:
                        return "https://www.legalreports.example/megadigest/packBOMBAYAPP.aspx";
                    case PushNameCALCUTTA:
                        return "https://www.legalreports.example/megadigest/packCALCUTTAAPP.aspx";
                    case PushNamePUNJAB:
                        return "https://www.legalreports.example/megadigest/packPUNJABAPP.aspx";
                    case PushNameDELHI:
                        return "https://www.legalreports.example/megadigest/packDELHIAPP.aspx";
                    case PushNameGUJARAT:
                        return "https://www.legalreports.example/megadigest/packGUJARATAPP.aspx";
                    case PushNameHIMACHAL:
                        return "https://www.legalreports.example/megadigest/packHIMACHALAPP.aspx";
                    case PushNameJAMMUKASHMIR:
                        return "https://www.legalreports.example/megadigest/packJAMMUKASHMIRAPP.aspx";
                    case PushNameKARNATAKA:
                        return "https://www.legalreports.example/megadigest/packKARNATAKAAPP.aspx";
                    case PushNameKERALA:
                        return "https://www.legalreports.example/megadigest/packKERALAAPP.aspx";
                    case PushNameMADHYAPRADESH:
                        return "https://www.legalreports.example/megadigest/packMADHYAPRADESHAPP.aspx";
                    case PushNameMADRAS:
                        return "https://www.legalreports.example/megadigest/packMADRASAPP.aspx";
                    case PushNameORISSA:
                        return "https://www.legalreports.example/megadigest/packORISSAAPP.aspx";
                    case PushNamePATNA:
                        return "https://www.legalreports.example/megadigest/packPATNAAPP.aspx";
                    case PushNameRAJASTHAN:
                        return "https://www.legalreports.example/megadigest/packRAJASTHANAPP.aspx";
                    case PushNameSIKKIM:
                        return "https://www.legalreports.example/megadigest/packSIKKIMAPP.aspx";
                    case PushNameASSAMNE:
                        return "https://www.legalreports.example/megadigest/packASSAMNEAPP.aspx";
                    case PushNameCORPORATE:
                        return "https://www.legalreports.example/megadigest/packCORPORATEAPP.aspx";
                    case PushNameIPR:
                        return "https://www.legalreports.example/megadigest/packIPRAPP.aspx";
                    case PushNameGST:
                        return "https://www.legalreports.example/megadigest/packGSTAPP.aspx";
                    case PushNameCONSUMER:
                        return "https://www.legalreports.example/megadigest/packCONSUMERAPP.aspx";
                    default:
                        // An unknown edition gets "JalvaNo", which is not a web address.
                        return "JalvaNo";
                }
            }
        }



        /// <summary>
        /// Built on each read from the base address and AppHelpFileName, so it follows
        /// AppSoulPushCourtName without edits of its own. For CIVIL, the page part is
        /// "CIVILHelp.aspx".
        /// </summary>
        public static string HELP_PAGE_URL
        {

            get
            {
                return "https://www.legalreports.example/megadigest/" + AppHelpFileName;
            }
        }


        /// <summary>
        /// Returns the same dotted identifiers as PlayStoreUrl, with the same fallback. The
        /// exceptions are BOMBAY, KARNATAKA, PATNA and ASSAMNE, whose identifiers here lack the
        /// "lr" ending that PlayStoreUrl gives them. When either list changes, compare the two case
        /// by case.
        /// </summary>
        public static String AppStoreUrl
        {

            get
            {                
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "com.lorvenex.dorvotix";
                    case PushNameCRIMINAL:
                        return "com.lorvenex.criminallr";
                    case PushNameCIVIL:
                        return "com.lorvenex.civillr";
                    case PushNameSCT:
                        return "com.lorvenex.sctlr";
                    case PushNameALLAHABAD:
                        return "com.lorvenex.allahabadlr";
                    case PushNameANDHRA:
                        return "com.lorvenex.andhralr";
                    case PushNameBOMBAY:
                        return "com.lorvenex.bombay";
                    case PushNameCALCUTTA:
                        return "com.lorvenex.calcuttalr";
                    case PushNamePUNJAB:
                        return "com.lorvenex.punjablr";
                    case PushNameDELHI:
                        return "com.lorvenex.delhilr";
                    case PushNameGUJARAT:
                        return "com.lorvenex.gujaratlr";
                    case PushNameHIMACHAL:
                        return "com.lorvenex.himachallr";
                    case PushNameJAMMUKASHMIR:
                        return "com.lorvenex.jammukashmirlr";
                    case PushNameKARNATAKA:
                        return "com.lorvenex.karnataka";
                    case PushNameKERALA:
                        return "com.lorvenex.keralalr";
                    case PushNameMADHYAPRADESH:
                        return "com.lorvenex.madhyapradeshlr";
                    case PushNameMADRAS:
                        return "com.lorvenex.madraslr";
                    case PushNameORISSA:
                        return "com.lorvenex.orissalr";
                    case PushNamePATNA:
                        return "com.lorvenex.patna";
                    case PushNameRAJASTHAN:
                        return "com.lorvenex.rajasthanlr";
                    case PushNameSIKKIM:
                        return "com.lorvenex.sikkimlr";
                    case PushNameASSAMNE:
                        return "com.lorvenex.assamne";
                    case PushNameCORPORATE:
                        return "com.lorvenex.corporatelr";
                    case PushNameIPR:
                        return "com.lorvenex.iprlr";
                    case PushNameGST:
                        return "com.lorvenex.gstlr";
                    case PushNameCONSUMER:
                        return "com.lorvenex.consumerlr";
                    default:
                        return "com.lorvenex.jalvano";
                }
            }
        }

        /// <summary>
        /// For most editions the result is the push name without spaces plus "LRNotifyChannel".
        /// SUPREME uses a mixed-case stem, and IPR, GST and CONSUMER leave out the "LR" part; for
        /// example, GST gives "GSTNotifyChannel". The default "JalvaNo" has no channel suffix.
        /// </summary>
        public static String NotificationChannelName
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "DorvoTixNotifyChannel";
                    case PushNameCRIMINAL:
                        return "CRIMINALLRNotifyChannel";
                    case PushNameCIVIL:
                        return "CIVILLRNotifyChannel";
                    case PushNameSCT:
                        return "SCTLRNotifyChannel";
                    case PushNameALLAHABAD:
                        return "ALLAHABADLRNotifyChannel";
                    case PushNameANDHRA:
                        return "ANDHRALRNotifyChannel";
                    case PushNameBOMBAY:
                        return "BOMBAYLRNotifyChannel";
                    case PushNameCALCUTTA:
                        return "CALCUTTALRNotifyChannel";
                    case PushNamePUNJAB:
                        return "PUNJABLRNotifyChannel";
                    case PushNameDELHI:
                        return "DELHILRNotifyChannel";
                    case PushNameGUJARAT:
                        return "GUJARATLRNotifyChannel";
                    case PushNameHIMACHAL:
                        return "HIMACHALLRNotifyChannel";
                    case PushNameJAMMUKASHMIR:
                        return "JAMMUKASHMIRLRNotifyChannel";
                    case PushNameKARNATAKA:
                        return "KARNATAKALRNotifyChannel";
                    case PushNameKERALA:
                        return "KERALALRNotifyChannel";
                    case PushNameMADHYAPRADESH:
                        return "MADHYAPRADESHLRNotifyChannel";
                    case PushNameMADRAS:
                        return "MADRASLRNotifyChannel";
                    case PushNameORISSA:
                        return "ORISSALRNotifyChannel";
                    case PushNamePATNA:
                        return "PATNALRNotifyChannel";
                    case PushNameRAJASTHAN:
                        return "RAJASTHANLRNotifyChannel";
                    case PushNameSIKKIM:
                        return "SIKKIMLRNotifyChannel";
                    case PushNameASSAMNE:
                        return "ASSAMNELRNotifyChannel";
                    case PushNameCORPORATE:
                        return "CORPORATELRNotifyChannel";
                    case PushNameIPR:
                        return "IPRNotifyChannel";
                    case PushNameGST:
                        return "GSTNotifyChannel";
                    case PushNameCONSUMER:
                        return "CONSUMERNotifyChannel";
                    default:
                        return "JalvaNo";
                }
            }
        }





        /// <summary>
        /// Returns the same hub name for every edition, with no switch on AppSoulPushCourtName.
        /// ListenConnectionString is edition-independent in the same way.
        /// </summary>
        public static string NotificationHubName
        {
            get
            {
                return "JalvaNoHeadlinesNotifications";
            }
        }

        /// <summary>
        /// Per-edition hub names, unlike NotificationHubName. Most are the court name in mixed case
        /// plus "NotificationHub", with combined jurisdictions spelled out; PATNA gives
        /// "PatnaJharkhandNotificationHub". SCT, IPR and GST keep upper-case stems, and SUPREME
        /// uses a longer descriptive stem.
        /// </summary>
        public static string NotificationHubNameAppleWindows
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "SupremeCourtLawReporterNotificationHub";
                    case PushNameCRIMINAL:
                        return "CriminalNotificationHub";
                    case PushNameCIVIL:
                        return "CivilNotificationHub";
                    case PushNameSCT:
                        return "SCTNotificationHub";
                    case PushNameALLAHABAD:
                        return "AllahabadUttarakhandNotificationHub";
                    case PushNameANDHRA:
                        return "AndhraTelanganaNotificationHub";
                    case PushNameBOMBAY:
                        return "BombayNotificationHub";
                    case PushNameCALCUTTA:
                        return "CalcuttaNotificationHub";
                    case PushNamePUNJAB:
                        return "PunjabHaryanaNotificationHub";
                    case PushNameDELHI:
                        return "DelhiNotificationHub";
                    case PushNameGUJARAT:
                        return "GujaratNotificationHub";
                    case PushNameHIMACHAL:
                        return "HimachalNotificationHub";
                    case PushNameJAMMUKASHMIR:
                        return "JammuKashmirNotificationHub";
                    case PushNameKARNATAKA:
                        return "KarnatakaNotificationHub";
                    case PushNameKERALA:
                        return "KeralaNotificationHub";
                    case PushNameMADHYAPRADESH:
                        return "MadhyaPradeshChhattisgarhNotificationHub";
                    case PushNameMADRAS:
                        return "MadrasNotificationHub";
                    case PushNameORISSA:
                        return "OrissaNotificationHub";
                    case PushNamePATNA:
                        return "PatnaJharkhandNotificationHub";
                    case PushNameRAJASTHAN:
                        return "RajasthanNotificationHub";
                    case PushNameSIKKIM:
                        return "SikkimNotificationHub";
                    case PushNameASSAMNE:
                        return "AssamNorthEastNotificationHub";
                    case PushNameCORPORATE:
                        return "CorporateNotificationHub";
                    case PushNameIPR:
                        return "IPRNotificationHub";
                    case PushNameGST:
                        return "GSTNotificationHub";
                    case PushNameCONSUMER:
                        return "ConsumerNotificationHub";
                    default:
                        return "JalvaNo";
                }
            }
        }






        /// <summary>
        /// One connection string for all editions, made of Endpoint, SharedAccessKeyName and
        /// SharedAccessKey parts separated by semicolons. The getter returns the same literal on
        /// every read.
        /// </summary>
        public static string ListenConnectionString
        {
            get
            {
                return "Endpoint=sb://headlines-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
            }
        }

        /// <summary>
        /// Per-edition connection strings in the same three-part form as ListenConnectionString.
        /// Only the Endpoint host differs between cases; the key-name part is the same in each. The
        /// default "JalvaNo" has none of the three parts.
        /// </summary>
        public static string ListenConnectionStringAppleWindows
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:                        
                        return "Endpoint=sb://supreme-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameCRIMINAL:                        
                        return "Endpoint=sb://criminal-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameCIVIL:                        
                        return "Endpoint=sb://civil-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameSCT:
                        return "Endpoint=sb://service-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameALLAHABAD:                        
                        return "Endpoint=sb://allahabad-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameANDHRA:                        
                        return "Endpoint=sb://andhra-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameBOMBAY:                        
                        return "Endpoint=sb://bombay-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameCALCUTTA:                        
                        return "Endpoint=sb://calcutta-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNamePUNJAB:                        
                        return "Endpoint=sb://punjab-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameDELHI:                        
                        return "Endpoint=sb://delhi-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameGUJARAT:                        
                        return "Endpoint=sb://gujarat-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameHIMACHAL:                        
                        return "Endpoint=sb://himachal-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameJAMMUKASHMIR:                        
                        return "Endpoint=sb://jammukashmir-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameKARNATAKA:                        
                        return "Endpoint=sb://karnataka-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameKERALA:                        
                        return "Endpoint=sb://kerala-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameMADHYAPRADESH:                        
                        return "Endpoint=sb://madhyapradesh-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameMADRAS:                        
                        return "Endpoint=sb://madras-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameORISSA:                        
                        return "Endpoint=sb://orissa-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNamePATNA:                        
                        return "Endpoint=sb://patna-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameRAJASTHAN:                        
                        return "Endpoint=sb://rajasthan-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameSIKKIM:                        
                        return "Endpoint=sb://sikkim-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameASSAMNE:                        
                        return "Endpoint=sb://assamne-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameCORPORATE:                        
                        return "Endpoint=sb://corporate-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameIPR:                        
                        return "Endpoint=sb://ipr-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameGST:                        
                        return "Endpoint=sb://gst-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    case PushNameCONSUMER:                        
                        return "Endpoint=sb://consumer-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_LISTEN_ACCESS_KEY";
                    default:
                        return "JalvaNo";
                }
            }
        }



        /// <summary>
        /// Builds a new one-element array on every read, so a caller that changes the returned
        /// array does not affect later reads. Each tag is the push name lower-cased with spaces
        /// removed; "JAMMU KASHMIR" gives "jammukashmir". Even an unknown edition gets one tag,
        /// "jalvano", not an empty array.
        /// </summary>
        public static String[] SubscriptionTags
        {

            get
            {

                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return new String[] { "supreme" };

                    case PushNameCRIMINAL:
                        return new String[] { "criminal" };

                    case PushNameCIVIL:
                        return new String[] { "civil" };

                    case PushNameSCT:
                        return new String[] { "sct" };

                    case PushNameALLAHABAD:
                        return new String[] { "allahabad" };

                    case PushNameANDHRA:
                        return new String[] { "andhra" };

                    case PushNameBOMBAY:
                        return new String[] { "bombay" };

                    case PushNameCALCUTTA:
                        return new String[] { "calcutta" };

                    case PushNamePUNJAB:
                        return new String[] { "punjab" };

                    case PushNameDELHI:
                        return new String[] { "delhi" };

                    case PushNameGUJARAT:
                        return new String[] { "gujarat" };

                    case PushNameHIMACHAL:
                        return new String[] { "himachal" };

                    case PushNameJAMMUKASHMIR:
                        return new String[] { "jammukashmir" };

                    case PushNameKARNATAKA:
                        return new String[] { "karnataka" };

                    case PushNameKERALA:
                        return new String[] { "kerala" };

                    case PushNameMADHYAPRADESH:
                        return new String[] { "madhyapradesh" };

                    case PushNameMADRAS:
                        return new String[] { "madras" };

                    case PushNameORISSA:
                        return new String[] { "orissa" };

                    case PushNamePATNA:
                        return new String[] { "patna" };

                    case PushNameRAJASTHAN:
                        return new String[] { "rajasthan" };

                    case PushNameSIKKIM:
                        return new String[] { "sikkim" };

                    case PushNameASSAMNE:
                        return new String[] { "assamne" };

                    case PushNameCORPORATE:
                        return new String[] { "corporate" };

                    case PushNameIPR:
                        return new String[] { "ipr" };

                    case PushNameGST:
                        return new String[] { "gst" };

                    case PushNameCONSUMER:
                        return new String[] { "consumer" };

                    default:
                        // The fallback is still a one-element array, so code that reads the first
                        // element never meets an empty array from this property.
                        return new String[] { "jalvano" };
                }
            }
        }



        /// <summary>
        /// Mixes named Xamarin.Forms colors with FromHex values, all converted to
        /// System.Drawing.Color on return, as in TitleBarBackgroundColor. SUPREME, CIVIL and SCT
        /// have their own colors. CRIMINAL and ALLAHABAD to ASSAMNE share IndianRed, and the four
        /// tribunal-label editions share LightGray.
        /// </summary>
        public static System.Drawing.Color BorderOutlineColor
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return Xamarin.Forms.Color.SandyBrown;
                    case PushNameCRIMINAL:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameCIVIL:
                        return Xamarin.Forms.Color.FromHex("#18e73e");
                    case PushNameSCT:
                        return Xamarin.Forms.Color.FromHex("#0b61f4");
                    case PushNameALLAHABAD:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameANDHRA:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameBOMBAY:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameCALCUTTA:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNamePUNJAB:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameDELHI:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameGUJARAT:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameHIMACHAL:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameJAMMUKASHMIR:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameKARNATAKA:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameKERALA:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameMADHYAPRADESH:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameMADRAS:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameORISSA:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNamePATNA:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameRAJASTHAN:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameSIKKIM:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameASSAMNE:
                        return Xamarin.Forms.Color.IndianRed;
                    case PushNameCORPORATE:
                        return Xamarin.Forms.Color.LightGray;
                    case PushNameIPR:
                        return Xamarin.Forms.Color.LightGray;
                    case PushNameGST:
                        return Xamarin.Forms.Color.LightGray;
                    case PushNameCONSUMER:
                        return Xamarin.Forms.Color.LightGray;
                    default:
                        return Xamarin.Forms.Color.FromHex("#B9770E");
                }
            }
        }



        /// <summary>
        /// Returns an image file name, and the 26 editions use six files. SUPREME, CRIMINAL, CIVIL
        /// and SCT each have their own, ALLAHABAD to ASSAMNE share the highcourt image, and
        /// CORPORATE, IPR, GST and CONSUMER share the gicc image. The next, previous, flip and
        /// clear button properties repeat this six-way grouping.
        /// </summary>
        public static String AppSearchButton
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "searchicon.png";
                    case PushNameCRIMINAL:
                        return "criminalsearch.png";
                    case PushNameCIVIL:
                        return "civilsearch.png";                    
                    case PushNameSCT:
                        return "servicesearch.png";
                    case PushNameALLAHABAD:
                        return "highcourtsearch.png";
                    case PushNameANDHRA:
                        return "highcourtsearch.png";
                    case PushNameBOMBAY:
                        return "highcourtsearch.png";
                    case PushNameCALCUTTA:
                        return "highcourtsearch.png";
                    case PushNamePUNJAB:
                        return "highcourtsearch.png";
                    case PushNameDELHI:
                        return "highcourtsearch.png";
                    case PushNameGUJARAT:
                        return "highcourtsearch.png";
                    case PushNameHIMACHAL:
                        return "highcourtsearch.png";
                    case PushNameJAMMUKASHMIR:
                        return "highcourtsearch.png";
                    case PushNameKARNATAKA:
                        return "highcourtsearch.png";
                    case PushNameKERALA:
                        return "highcourtsearch.png";
                    case PushNameMADHYAPRADESH:
                        return "highcourtsearch.png";
                    case PushNameMADRAS:
                        return "highcourtsearch.png";
                    case PushNameORISSA:
                        return "highcourtsearch.png";
                    case PushNamePATNA:
                        return "highcourtsearch.png";
                    case PushNameRAJASTHAN:
                        return "highcourtsearch.png";
                    case PushNameSIKKIM:
                        return "highcourtsearch.png";
                    case PushNameASSAMNE:
                        return "highcourtsearch.png";
                    case PushNameCORPORATE:
                        return "giccsearch.png";
                    case PushNameIPR:
                        return "giccsearch.png";
                    case PushNameGST:
                        return "giccsearch.png";
                    case PushNameCONSUMER:
                        return "giccsearch.png";
                    default:
                        // Unknown editions get "JalvaNo" with no file extension. AppHomePageImage
                        // and AppBackVolImage instead fall back to real .png names.
                        return "JalvaNo";
                }
            }
        }

        /// <summary>
        /// Same grouping as AppSearchButton, using "right" stems for the grouped editions. SUPREME
        /// uses "nexten.png".
        /// </summary>
        public static String AppNextButton
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "nexten.png";
                    case PushNameCRIMINAL:
                        return "criminalright.png";
                    case PushNameCIVIL:
                        return "civilright.png";                    
                    case PushNameSCT:
                        return "serviceright.png";
                    case PushNameALLAHABAD:
                        return "highcourtright.png";
                    case PushNameANDHRA:
                        return "highcourtright.png";
                    case PushNameBOMBAY:
                        return "highcourtright.png";
                    case PushNameCALCUTTA:
                        return "highcourtright.png";
                    case PushNamePUNJAB:
                        return "highcourtright.png";
                    case PushNameDELHI:
                        return "highcourtright.png";
                    case PushNameGUJARAT:
                        return "highcourtright.png";
                    case PushNameHIMACHAL:
                        return "highcourtright.png";
                    case PushNameJAMMUKASHMIR:
                        return "highcourtright.png";
                    case PushNameKARNATAKA:
                        return "highcourtright.png";
                    case PushNameKERALA:
                        return "highcourtright.png";
                    case PushNameMADHYAPRADESH:
                        return "highcourtright.png";
                    case PushNameMADRAS:
                        return "highcourtright.png";
                    case PushNameORISSA:
                        return "highcourtright.png";
                    case PushNamePATNA:
                        return "highcourtright.png";
                    case PushNameRAJASTHAN:
                        return "highcourtright.png";
                    case PushNameSIKKIM:
                        return "highcourtright.png";
                    case PushNameASSAMNE:
                        return "highcourtright.png";
                    case PushNameCORPORATE:
                        return "giccright.png";
                    case PushNameIPR:
                        return "giccright.png";
                    case PushNameGST:
                        return "giccright.png";
                    case PushNameCONSUMER:
                        return "giccright.png";
                    default:
                        return "JalvaNo";
                }
            }
        }

        /// <summary>
        /// The mirror of AppNextButton, using "left" stems; SUPREME uses "previousen.png". Keep the
        /// two properties in step when adding an edition, since a missing case returns "JalvaNo"
        /// instead of an image.
        /// </summary>
        public static String AppPreviousButton
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "previousen.png";
                    case PushNameCRIMINAL:
                        return "criminalleft.png";
                    case PushNameCIVIL:
                        return "civilleft.png";                    
                    case PushNameSCT:
                        return "serviceleft.png";
                    case PushNameALLAHABAD:
                        return "highcourtleft.png";
                    case PushNameANDHRA:
                        return "highcourtleft.png";
                    case PushNameBOMBAY:
                        return "highcourtleft.png";
                    case PushNameCALCUTTA:
                        return "highcourtleft.png";
                    case PushNamePUNJAB:
                        return "highcourtleft.png";
                    case PushNameDELHI:
                        return "highcourtleft.png";
                    case PushNameGUJARAT:
                        return "highcourtleft.png";
                    case PushNameHIMACHAL:
                        return "highcourtleft.png";
                    case PushNameJAMMUKASHMIR:
                        return "highcourtleft.png";
                    case PushNameKARNATAKA:
                        return "highcourtleft.png";
                    case PushNameKERALA:
                        return "highcourtleft.png";
                    case PushNameMADHYAPRADESH:
                        return "highcourtleft.png";
                    case PushNameMADRAS:
                        return "highcourtleft.png";
                    case PushNameORISSA:
                        return "highcourtleft.png";
                    case PushNamePATNA:
                        return "highcourtleft.png";
                    case PushNameRAJASTHAN:
                        return "highcourtleft.png";
                    case PushNameSIKKIM:
                        return "highcourtleft.png";
                    case PushNameASSAMNE:
                        return "highcourtleft.png";
                    case PushNameCORPORATE:
                        return "giccleft.png";
                    case PushNameIPR:
                        return "giccleft.png";
                    case PushNameGST:
                        return "giccleft.png";
                    case PushNameCONSUMER:
                        return "giccleft.png";
                    default:
                        return "JalvaNo";
                }
            }
        }

        /// <summary>
        /// Uses "switch" stems for the grouped editions and "flipicon.png" for SUPREME. The
        /// grouping is the same six-way split as the other button properties.
        /// </summary>
        public static String AppFlipButton
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "flipicon.png";
                    case PushNameCRIMINAL:
                        return "criminalswitch.png";
                    case PushNameCIVIL:
                        return "civilswitch.png";                    
                    case PushNameSCT:
                        return "serviceswitch.png";
                    case PushNameALLAHABAD:
                        return "highcourtswitch.png";
                    case PushNameANDHRA:
                        return "highcourtswitch.png";
                    case PushNameBOMBAY:
                        return "highcourtswitch.png";
                    case PushNameCALCUTTA:
                        return "highcourtswitch.png";
                    case PushNamePUNJAB:
                        return "highcourtswitch.png";
                    case PushNameDELHI:
                        return "highcourtswitch.png";
                    case PushNameGUJARAT:
                        return "highcourtswitch.png";
                    case PushNameHIMACHAL:
                        return "highcourtswitch.png";
                    case PushNameJAMMUKASHMIR:
                        return "highcourtswitch.png";
                    case PushNameKARNATAKA:
                        return "highcourtswitch.png";
                    case PushNameKERALA:
                        return "highcourtswitch.png";
                    case PushNameMADHYAPRADESH:
                        return "highcourtswitch.png";
                    case PushNameMADRAS:
                        return "highcourtswitch.png";
                    case PushNameORISSA:
                        return "highcourtswitch.png";
                    case PushNamePATNA:
                        return "highcourtswitch.png";
                    case PushNameRAJASTHAN:
                        return "highcourtswitch.png";
                    case PushNameSIKKIM:
                        return "highcourtswitch.png";
                    case PushNameASSAMNE:
                        return "highcourtswitch.png";
                    case PushNameCORPORATE:
                        return "giccswitch.png";
                    case PushNameIPR:
                        return "giccswitch.png";
                    case PushNameGST:
                        return "giccswitch.png";
                    case PushNameCONSUMER:
                        return "giccswitch.png";
                    default:
                        return "JalvaNo";
                }
            }
        }

        /// <summary>
        /// Uses "clear" stems for the grouped editions and "clearicon.png" for SUPREME. The default
        /// is "JalvaNo", as in the other four button properties.
        /// </summary>
        public static String AppClearButton
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "clearicon.png";
                    case PushNameCRIMINAL:
                        return "criminalclear.png";
                    case PushNameCIVIL:
                        return "civilclear.png";                    
                    case PushNameSCT:
                        return "serviceclear.png";
                    case PushNameALLAHABAD:
                        return "highcourtclear.png";
                    case PushNameANDHRA:
                        return "highcourtclear.png";
                    case PushNameBOMBAY:
                        return "highcourtclear.png";
                    case PushNameCALCUTTA:
                        return "highcourtclear.png";
                    case PushNamePUNJAB:
                        return "highcourtclear.png";
                    case PushNameDELHI:
                        return "highcourtclear.png";
                    case PushNameGUJARAT:
                        return "highcourtclear.png";
                    case PushNameHIMACHAL:
                        return "highcourtclear.png";
                    case PushNameJAMMUKASHMIR:
                        return "highcourtclear.png";
                    case PushNameKARNATAKA:
                        return "highcourtclear.png";
                    case PushNameKERALA:
                        return "highcourtclear.png";
                    case PushNameMADHYAPRADESH:
                        return "highcourtclear.png";
                    case PushNameMADRAS:
                        return "highcourtclear.png";
                    case PushNameORISSA:
                        return "highcourtclear.png";
                    case PushNamePATNA:
                        return "highcourtclear.png";
                    case PushNameRAJASTHAN:
                        return "highcourtclear.png";
                    case PushNameSIKKIM:
                        return "highcourtclear.png";
                    case PushNameASSAMNE:
                        return "highcourtclear.png";
                    case PushNameCORPORATE:
                        return "giccclear.png";
                    case PushNameIPR:
                        return "giccclear.png";
                    case PushNameGST:
                        return "giccclear.png";
                    case PushNameCONSUMER:
                        return "giccclear.png";
                    default:
                        return "JalvaNo";
                }
            }
        }



        /// <summary>
        /// One home image per edition. Unlike most properties, the default is an image name rather
        /// than "JalvaNo".
        /// </summary>
        public static String AppHomePageImage
        {

            // Each edition has its own file. The name is the lower-cased push name without spaces
            // plus "home.png", except for SUPREME's "homepage.png". The default reuses SUPREME's
            // file, so an unknown edition looks like SUPREME here while most other properties give
            // "JalvaNo".
            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "homepage.png";
                    case PushNameCRIMINAL:
                        return "criminalhome.png";
                    case PushNameCIVIL:
                        return "civilhome.png";                    
                    case PushNameSCT:
                        return "scthome.png";                    
                    case PushNameALLAHABAD:
                        return "allahabadhome.png";
                    case PushNameANDHRA:
                        return "andhrahome.png";
                    case PushNameBOMBAY:
                        return "bombayhome.png";
                    case PushNameCALCUTTA:
                        return "calcuttahome.png";
                    case PushNamePUNJAB:
                        return "punjabhome.png";
                    case PushNameDELHI:
                        return "delhihome.png";
                    case PushNameGUJARAT:
                        return "gujarathome.png";
                    case PushNameHIMACHAL:
                        return "himachalhome.png";
                    case PushNameJAMMUKASHMIR:
                        return "jammukashmirhome.png";
                    case PushNameKARNATAKA:
                        return "karnatakahome.png";
                    case PushNameKERALA:
                        return "keralahome.png";
                    case PushNameMADHYAPRADESH:
                        return "madhyapradeshhome.png";
                    case PushNameMADRAS:
                        return "madrashome.png";
                    case PushNameORISSA:
                        return "orissahome.png";
                    case PushNamePATNA:
                        return "patnahome.png";
                    case PushNameRAJASTHAN:
                        return "rajasthanhome.png";
                    case PushNameSIKKIM:
                        return "sikkimhome.png";
                    case PushNameASSAMNE:
                        return "assamnehome.png";
                    case PushNameCORPORATE:
                        return "corporatehome.png";
                    case PushNameIPR:
                        return "iprhome.png";
                    case PushNameGST:
                        return "gsthome.png";
                    case PushNameCONSUMER:
                        return "consumerhome.png";
                    default:
                        return "homepage.png";
                }
            }
        }

        /// <summary>
        /// Names are the lower-cased push name without spaces plus "back.png" for every edition
        /// except SUPREME, whose file is "mdlogo.png". The default "backpage.png" matches none of
        /// the cases.
        /// </summary>
        public static String AppBackVolImage
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "mdlogo.png";
                    case PushNameCRIMINAL:
                        return "criminalback.png";
                    case PushNameCIVIL:
                        return "civilback.png";                    
                    case PushNameSCT:
                        return "sctback.png";
                    case PushNameALLAHABAD:
                        return "allahabadback.png";
                    case PushNameANDHRA:
                        return "andhraback.png";
                    case PushNameBOMBAY:
                        return "bombayback.png";
                    case PushNameCALCUTTA:
                        return "calcuttaback.png";
                    case PushNamePUNJAB:
                        return "punjabback.png";
                    case PushNameDELHI:
                        return "delhiback.png";
                    case PushNameGUJARAT:
                        return "gujaratback.png";
                    case PushNameHIMACHAL:
                        return "himachalback.png";
                    case PushNameJAMMUKASHMIR:
                        return "jammukashmirback.png";
                    case PushNameKARNATAKA:
                        return "karnatakaback.png";
                    case PushNameKERALA:
                        return "keralaback.png";
                    case PushNameMADHYAPRADESH:
                        return "madhyapradeshback.png";
                    case PushNameMADRAS:
                        return "madrasback.png";
                    case PushNameORISSA:
                        return "orissaback.png";
                    case PushNamePATNA:
                        return "patnaback.png";
                    case PushNameRAJASTHAN:
                        return "rajasthanback.png";
                    case PushNameSIKKIM:
                        return "sikkimback.png";
                    case PushNameASSAMNE:
                        return "assamneback.png";
                    case PushNameCORPORATE:
                        return "corporateback.png";
                    case PushNameIPR:
                        return "iprback.png";
                    case PushNameGST:
                        return "gstback.png";
                    case PushNameCONSUMER:
                        return "consumerback.png";
                    default:
                        return "backpage.png";
                }
            }
        }
                


        /// <summary>
        /// Names are "splash", then the lower-cased push name without spaces, then ".png"; for
        /// example, MADHYA PRADESH gives "splashmadhyapradesh.png". SUPREME uses "splash_logo.png".
        /// </summary>
        public static String AppSplashImage
        {

            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:                        
                        return "splash_logo.png";
                    case PushNameCRIMINAL:
                        return "splashcriminal.png";
                    case PushNameCIVIL:
                        return "splashcivil.png";						
                    case PushNameSCT:
                        return "splashsct.png";                    
                    case PushNameALLAHABAD:
                        return "splashallahabad.png";
                    case PushNameANDHRA:
                        return "splashandhra.png";
                    case PushNameBOMBAY:
                        return "splashbombay.png";
                    case PushNameCALCUTTA:
                        return "splashcalcutta.png";
                    case PushNamePUNJAB:
                        return "splashpunjab.png";
                    case PushNameDELHI:
                        return "splashdelhi.png";
                    case PushNameGUJARAT:
                        return "splashgujarat.png";
                    case PushNameHIMACHAL:
                        return "splashhimachal.png";
                    case PushNameJAMMUKASHMIR:
                        return "splashjammukashmir.png";
                    case PushNameKARNATAKA:
                        return "splashkarnataka.png";
                    case PushNameKERALA:
                        return "splashkerala.png";
                    case PushNameMADHYAPRADESH:
                        return "splashmadhyapradesh.png";
                    case PushNameMADRAS:
                        return "splashmadras.png";
                    case PushNameORISSA:
                        return "splashorissa.png";
                    case PushNamePATNA:
                        return "splashpatna.png";
                    case PushNameRAJASTHAN:
                        return "splashrajasthan.png";
                    case PushNameSIKKIM:
                        return "splashsikkim.png";
                    case PushNameASSAMNE:
                        return "splashassamne.png";
                    case PushNameCORPORATE:
                        return "splashcorporate.png";
                    case PushNameIPR:
                        return "splashipr.png";
                    case PushNameGST:
                        return "splashgst.png";
                    case PushNameCONSUMER:
                        return "splashconsumer.png";
                    default:
                        return "splashjalvano";
                }
            }
        }



        /// <summary>
        /// A theme name per edition, following "MyThemesplash" plus the lower-case edition name.
        /// The default is "jalvano".
        /// </summary>
        public static String AppSplashTheme
        {

            // Every case, SUPREME included, is the "MyThemesplash" prefix plus the lower-cased
            // push name without spaces. The default case returns the same prefix joined to
            // "jalvano".
            get
            {
                switch (AppSoulPushCourtName)
                {
                    case PushNameSUPREME:
                        return "MyThemesplashsupreme";
                    case PushNameCRIMINAL:
                        return "MyThemesplashcriminal";
                    case PushNameCIVIL:
                        return "MyThemesplashcivil";                    
                    case PushNameSCT:
                        return "MyThemesplashsct";                    
                    case PushNameALLAHABAD:
                        return "MyThemesplashallahabad";
                    case PushNameANDHRA:
                        return "MyThemesplashandhra";
                    case PushNameBOMBAY:
                        return "MyThemesplashbombay";
                    case PushNameCALCUTTA:
                        return "MyThemesplashcalcutta";
                    case PushNamePUNJAB:
                        return "MyThemesplashpunjab";
                    case PushNameDELHI:
                        return "MyThemesplashdelhi";
                    case PushNameGUJARAT:
                        return "MyThemesplashgujarat";
                    case PushNameHIMACHAL:
                        return "MyThemesplashhimachal";
                    case PushNameJAMMUKASHMIR:
                        return "MyThemesplashjammukashmir";
                    case PushNameKARNATAKA:
                        return "MyThemesplashkarnataka";
                    case PushNameKERALA:
                        return "MyThemesplashkerala";
                    case PushNameMADHYAPRADESH:
                        return "MyThemesplashmadhyapradesh";
                    case PushNameMADRAS:
                        return "MyThemesplashmadras";
                    case PushNameORISSA:
                        return "MyThemesplashorissa";
                    case PushNamePATNA:
                        return "MyThemesplashpatna";
                    case PushNameRAJASTHAN:
                        return "MyThemesplashrajasthan";
                    case PushNameSIKKIM:
                        return "MyThemesplashsikkim";
                    case PushNameASSAMNE:
                        return "MyThemesplashassamne";
                    case PushNameCORPORATE:
                        return "MyThemesplashcorporate";
                    case PushNameIPR:
                        return "MyThemesplashipr";
                    case PushNameGST:
                        return "MyThemesplashgst";
                    case PushNameCONSUMER:
                        return "MyThemesplashconsumer";
                    default:
                        return "MyThemesplashjalvano";
                }
            }
        }



        /// <summary>
        /// An auto-property with an initializer and a setter, so it keeps whatever was last
        /// assigned. It does not change with AppSoulPushCourtName.
        /// </summary>
        public static string DebugTag { get; set; } = "DorvoTixNotify";

        /// <summary>
        /// Holds a key string, not a token value. Like the other writable static fields below, it
        /// can be reassigned, and every later reader then sees the new key.
        /// </summary>
        public static string KEY_FCMToken = "FCMToken";

        public static string KEY_PNSHANDLE = "PnsHandle";

        /// <summary>
        /// The two mode strings are upper case, so ordinary string equality against them is
        /// case-sensitive; "free" does not equal APPMODE_FREE.
        /// </summary>
        public static string APPMODE_FREE = "FREE";
        public static string APPMODE_PAID = "PAID";



        /// <summary>
        /// These tag strings are fixed and separate from the per-edition SubscriptionTags.
        /// TAG_CRIMINAL and TAG_CIVIL equal the CRIMINAL and CIVIL entries there, but TAG_SERVICE
        /// is "service" while SubscriptionTags uses "sct" for SCT. Keep each value exactly as
        /// spelled.
        /// </summary>
        public static string TAG_GENERAL = "genearlLaw";

        public static string TAG_CRIMINAL = "criminal";

        public static string TAG_CIVIL = "civil";

        public static string TAG_SERVICE = "service";

        public static string TAG_RENT = "rent";




        /// <summary>
        /// Nine negative codes, running from -501 to -509, one per content kind. Because they are
        /// negative, none can equal a zero or positive id. Each has a LABEL_ string below with the
        /// same suffix; for example, CONTENT_WHATSAPP (-504) pairs with LABEL_WHATSAPP.
        /// </summary>
        public static long CONTENT_BAREACT = -501;
        public static long CONTENT_ARTICLE = -502;
        public static long CONTENT_ADVT = -503;
        public static long CONTENT_WHATSAPP = -504;
        public static long CONTENT_INSTALL = -505;
        public static long CONTENT_OPENLINK = -506;
        public static long CONTENT_READMORE = -507;
        public static long CONTENT_ORDERNOW = -508;
        /// <summary>
        /// The last code, -509. A new kind placed after it would continue the sequence at -510 and
        /// would need its own LABEL_ entry.
        /// </summary>
        public static long CONTENT_BUYNOW = -509;

        /// <summary>
        /// The only label without a matching CONTENT_ code. The other nine labels pair with the
        /// codes above by suffix.
        /// </summary>
        public static string LABEL_FULLTEXT = "Full Text";
        public static string LABEL_ARTICLE = "Read Article";
        public static string LABEL_BAREACT = "Read Bare Act";
        public static string LABEL_ADVT = "Read Details";
        public static string LABEL_WHATSAPP = "Join Now";
        public static string LABEL_INSTALL = "Install Now";
        public static string LABEL_OPENLINK = "Open Link";
        public static string LABEL_READMORE = "Read More";
        public static string LABEL_ORDERNOW = "Order Now";
        public static string LABEL_BUYNOW = "Buy Now";

        /// <summary>
        /// The record and field markers of the server's list replies.
        /// </summary>
        public static string EndOfRecord = "-END_OF_RECORD-\r\n";
        /// <summary>
        /// Unlike EndOfRecord, this marker has no line break. Splitting
        /// "a-END_FIELD-b-END_OF_RECORD-\r\n" on EndOfRecord gives "a-END_FIELD-b" and a trailing
        /// empty entry. Splitting "a-END_FIELD-b" on this marker gives the fields "a" and "b". The
        /// CRLF belongs to the record marker, so it never ends up inside the last field.
        /// </summary>
        public static string EndOfField = "-END_FIELD-";


        /// <summary>
        /// A writable static string, so every reader sees a reassigned name.
        /// </summary>
        public static string COOKIE_NAME = ".DorvoTix";
        /// <summary>
        /// Evaluated once, when the class's static initializers run, from the running platform's
        /// local application data folder. Because it has a setter, a later assignment replaces it
        /// for all readers.
        /// </summary>
        public static string COOKIE_PATH { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);


        /// <summary>
        /// A JSON template held as a C# string with escaped quotes, with its eleven fields inside a
        /// "data" object. Each value is a $(name) placeholder, and the key and placeholder names do
        /// not always match. "message" takes $(messageParam), "showshare" takes $(shareParam),
        /// "showfav" takes $(favParam) and "showfulltext" takes $(fulltextParam).
        /// </summary>
        public static string FCMTemplateBody { get; set; } = "{\"data\":{\"message\":\"$(messageParam)\", \"id\":\"$(idParam)\", \"lfdocid\":\"$(lfdocidParam)\", \"backcolor\":\"$(backcolorParam)\", \"showshare\":\"$(shareParam)\", \"showfav\":\"$(favParam)\", \"showfulltext\":\"$(fulltextParam)\", \"showinlist\":\"$(showinlistParam)\", \"title\":\"$(titleParam)\", \"linkurl\":\"$(linkurlParam)\", \"imageurl\":\"$(imageurlParam)\"}}";

        /// <summary>
        /// Carries the same eleven fields as FCMTemplateBody, but under an "aps" object, with
        /// "alert" in place of "message" while still using $(messageParam). The other ten keys and
        /// placeholders are identical, so a new field has to be added to both templates to reach
        /// both kinds of device.
        /// </summary>
        public static string APNTemplateBody { get; set; } = "{\"aps\":{\"alert\":\"$(messageParam)\", \"id\":\"$(idParam)\", \"lfdocid\":\"$(lfdocidParam)\", \"backcolor\":\"$(backcolorParam)\", \"showshare\":\"$(shareParam)\", \"showfav\":\"$(favParam)\", \"showfulltext\":\"$(fulltextParam)\", \"showinlist\":\"$(showinlistParam)\", \"title\":\"$(titleParam)\", \"linkurl\":\"$(linkurlParam)\", \"imageurl\":\"$(imageurlParam)\"}}";


    }

}
