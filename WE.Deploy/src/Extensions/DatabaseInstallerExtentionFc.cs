/*
 * Turns data-selection settings stored in LD0P0PRO into the names of parameter files to activate.
 * Each row whose STATUS is not "0" gives a key made of FUNKTION followed by STATUS. That key is
 * looked up in NameToSekrPrm when the license value IFO/SEKRETESS is "J", and in NameToPrm
 * otherwise. One entry may hold several comma-separated file names, and these come back as a
 * single string. A key missing from the chosen table aborts the whole call.
 */
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;
using System.Collections.Generic;
using System.Data;
using PRIVITIA.Welfare.Common.Data;
using WE.Deploy.DAL;

namespace WE.Deploy.Extensions
{
    public class DatabaseInstallerExtentionFc
    {


        /// <summary>
        /// Keys are FUNKTION plus STATUS, for example "KARTURVAL" + "2" gives "KARTURVAL2", which
        /// maps to two comma-joined files. Both tables carry the same keys. A key added to only one
        /// of them fails only under the license setting that selects the other table.
        /// </summary>
        public static Dictionary<string, string> NameToSekrPrm = new Dictionary<string, string>() { 
            { "DATAURVAL1", "LD0Dataurval_U_SEKR.prm" },
            { "DATAURVAL2", "LD0Dataurval_G_SEKR.prm" },
            { "KARTURVAL1", "LD0Dataurval_KP_U_SEKR.prm,LD0Dataurval_KP_SEKR.prm" },
            { "KARTURVAL2", "LD0Dataurval_KP_G_SEKR.prm,LD0Dataurval_KP_SEKR.prm" },
            { "FLYKTURVAL1", "LD0Dataurval_FL_SEKR.prm" },
            { "ASIURVAL1", "LD0Dataurval_ASI_U_SEKR.prm" },
            { "ASIURVAL2", "LD0Dataurval_ASI_G_SEKR.prm" },
            { "ADADURVAL1", "LD0Dataurval_ADAD_U_SEKR.prm" },
            { "ADADURVAL2", "LD0Dataurval_ADAD_G_SEKR.prm" },
            { "DOKURVAL1", "LD0Dataurval_DOK_SEKR.prm" },
            { "DOKURVAL2", "LD0Dataurval_DOK_SEKR.prm"},
            { "UPPDRAG1", "LD0Dataurval_UPPBEST_U_SEKR.prm" },
            { "UPPDRAG2", "LD0Dataurval_UPPBEST_G_SEKR.prm" },
            { "AMUPPDRAG1", "LD0Dataurval_AMUP_U_SEKR.prm" },
            { "AMUPPDRAG2", "LD0Dataurval_AMUP_G_SEKR.prm" },
            { "UPPDRAGIFO1", "LD0Dataurval_UPPDIFO_U_SEKR.prm" },
            { "UPPDRAGIFO2", "LD0Dataurval_UPPDIFO_G_SEKR.prm" },
            { "LOGGNING1", "LD0Dataurval_LOG_U_SEKR.prm" },
            { "LOGGNING2", "LD0Dataurval_LOG_G_SEKR.prm" },
            { "BEVAKTYP1", "LD0Dataurval_BEV_U_SEKR.prm" },
            { "BEVAKTYP2", "LD0Dataurval_BEV_G_SEKR.prm" }
        };

        /// <summary>
        /// Counterpart of NameToSekrPrm with the same keys and no _SEKR suffix, used whenever the
        /// license value is anything other than "J".
        /// </summary>
        public static Dictionary<string, string> NameToPrm = new Dictionary<string, string>() {
            { "DATAURVAL1", "LD0Dataurval_U.prm" },
            { "DATAURVAL2", "LD0Dataurval_G.prm" },
            { "KARTURVAL1", "LD0Dataurval_KP_U.prm,LD0Dataurval_KP.prm" },
            { "KARTURVAL2", "LD0Dataurval_KP_G.prm,LD0Dataurval_KP.prm" },
            { "FLYKTURVAL1", "LD0Dataurval_FL.prm" },
            { "ASIURVAL1", "LD0Dataurval_ASI_U.prm" },
            { "ASIURVAL2", "LD0Dataurval_ASI_G.prm" },
            { "ADADURVAL1", "LD0Dataurval_ADAD_U.prm" },
            { "ADADURVAL2", "LD0Dataurval_ADAD_G.prm" },
            { "DOKURVAL1", "LD0Dataurval_DOK.prm" },
            { "DOKURVAL2", "LD0Dataurval_DOK.prm"},
            { "UPPDRAG1", "LD0Dataurval_UPPBEST_U.prm" },
            { "UPPDRAG2", "LD0Dataurval_UPPBEST_G.prm" },
            { "AMUPPDRAG1", "LD0Dataurval_AMUP_U.prm" },
            { "AMUPPDRAG2", "LD0Dataurval_AMUP_G.prm" },
            { "UPPDRAGIFO1", "LD0Dataurval_UPPDIFO_U.prm" },
            { "UPPDRAGIFO2", "LD0Dataurval_UPPDIFO_G.prm" },
            { "LOGGNING1", "LD0Dataurval_LOG_U.prm" },
            { "LOGGNING2", "LD0Dataurval_LOG_G.prm" },
            { "BEVAKTYP1", "LD0Dataurval_BEV_U.prm" },
            { "BEVAKTYP2", "LD0Dataurval_BEV_G.prm" }
        };


        /// <summary>
        /// Returns one list entry per enabled row, in reader order; if every matching row has
        /// STATUS "0", the list is empty. The license value is read again for each enabled row.
        /// </summary>
        public List<string> GetDataSelectionPrms(DatabaseInstallContext context, ILicenseFile license)
        {
            var dataSelectionPrms = new List<string>();

            // '%URVAL' matches functions ending in URVAL, and '%UPPDRAG%' catches UPPDRAG,
            // AMUPPDRAG and UPPDRAGIFO. The using statement covers only the while loop, so the
            // reader is disposed once the loop ends.
            using (var result = context.Database.ExecuteReader(CommandType.Text, $"SELECT FUNKTION, STATUS FROM LD0P0PRO WHERE FUNKTION LIKE '%URVAL' OR FUNKTION LIKE '%UPPDRAG%' OR FUNKTION = 'LOGGNING' OR FUNKTION = 'BEVAKTYP'"))

            while (result.Read())
            {
                var fuction = ((string)result["FUNKTION"]);
                var status = ((string)result["STATUS"]);


                // STATUS "0" means the selection is off. Any other value becomes the key suffix,
                // for example ASIURVAL with "2" gives ASIURVAL2, which maps to
                // LD0Dataurval_ASI_G.prm, or to LD0Dataurval_ASI_G_SEKR.prm when the license says
                // "J". A value such as "3" has no entry and throws.
                if (status != "0")
                {
                    var key = fuction + status;
                    // The comparison with "J" is exact and case-sensitive. If the entry is absent,
                    // the default "" is returned, so NameToPrm is used.
                    if (license.Read("IFO", "SEKRETESS", "") == "J")
                    {
                        if (NameToSekrPrm.ContainsKey(key))
                        {
                            dataSelectionPrms.Add(NameToSekrPrm[key]);
                        }
                        else
                        {
                            // Throwing here discards every file name already gathered; callers get
                            // an exception and no partial list.
                            throw new KeyNotFoundException("Failed to activate data selection! Key " + key + " not found in NameToSekrPrm.");
                        }
                    }
                    else {
                        if (NameToPrm.ContainsKey(key))
                        {
                            dataSelectionPrms.Add(NameToPrm[key]);
                        }
                        else
                        {
                            throw new KeyNotFoundException("Failed to activate data selection! Key " + key + " not found in NameToPrm.");
                        }
                    }


                        
                }
            }

            return dataSelectionPrms;
        }

    }


}
