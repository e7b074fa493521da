/*
 * Supplies the cultures a user may pick, records the chosen one in the saved configuration and
 * finds it again later. The list is built on the first call, cached in a static field and returned
 * as the same sorted list afterwards. GetCurrentCultureInfo matches the stored name against each
 * entry's Name.
 */
namespace Veltelio.Utility.Helper;

using System;
using System.Collections.Generic;
using System.Globalization;

using Veltelio.Utility.Configuration;

using DRALETO.Framework.Logging;

public class CultureInfoManager
{
    private static IList<CultureInfo> cultureInfoList;

    public static IList<CultureInfo> GetAvailableCultureInfos()
    {
        if (cultureInfoList == null)
        {
            cultureInfoList = new List<CultureInfo>();
            cultureInfoList.Add(new CultureInfo("en-US"));
            cultureInfoList.Add(new CultureInfo("nl-NL"));
            cultureInfoList.Add(new CultureInfo("de-DE"));
            cultureInfoList.Add(new CultureInfo("es-ES"));
            cultureInfoList.Add(new CultureInfo("it-IT"));
            cultureInfoList.Add(new CultureInfo("fr-FR"));
            cultureInfoList.Add(new CultureInfo("ru-RU"));
            cultureInfoList.Add(new CultureInfo("ko-KR"));
            cultureInfoList.Add(new CultureInfo("zh-CHS"));
            cultureInfoList.Add(new CultureInfo("zh-CHT"));
            // CreateSpecificCulture turns these neutral names into specific cultures, so their
            // Name includes a region part, and that full name is what gets stored.
            cultureInfoList.Add(CultureInfo.CreateSpecificCulture("cy"));
            cultureInfoList.Add(CultureInfo.CreateSpecificCulture("ar"));
            cultureInfoList.Add(CultureInfo.CreateSpecificCulture("da"));
            cultureInfoList.Add(CultureInfo.CreateSpecificCulture("no"));
            cultureInfoList.Add(CultureInfo.CreateSpecificCulture("pt"));
            cultureInfoList.Add(CultureInfo.CreateSpecificCulture("sv"));
            cultureInfoList.Add(CultureInfo.CreateSpecificCulture("tr"));
            ((List<CultureInfo>)cultureInfoList).Sort(delegate (CultureInfo x, CultureInfo y) {
                return x.DisplayName.CompareTo(y.DisplayName);
            });
        }
        return cultureInfoList;
    }

    public static void SwitchCulture(CultureInfo newCulture)
    {
        // Only records the name and saves the file; the running thread's culture is not changed
        // here.
        Veltelio.Utility.Configuration.Config.Current.General.CultureInfoName = newCulture.Name;
        Config.Current.Update(ConfigSubType.General, false);
    }

    public static CultureInfo GetCurrentCultureInfo()
    {
        var availableCultureInfos = GetAvailableCultureInfos();

        foreach (var cultureInfo in availableCultureInfos)
        {
            try
            {
                if (cultureInfo.Name == Config.Current.General.CultureInfoName)
                {
                    return cultureInfo;
                }

            }
            catch (Exception ex)
            {
                Logger.Log("Error when GetCurrentCultureInfo" + Environment.NewLine + ex.Message +
                    Environment.NewLine + ex.StackTrace, System.Diagnostics.TraceEventType.Error);
                if (ex.InnerException != null)
                {
                    Logger.Log("Error when GetCurrentCultureInfo Inner Exception: " +
                        Environment.NewLine + ex.InnerException.Message +
                    Environment.NewLine + ex.InnerException.StackTrace, System.Diagnostics.TraceEventType.Error);

                }
                throw ex;
            }
        }
        // With no match, for example an empty or unknown name, the result falls back to the first
        // entry in display-name order, which need not be en-US.
        return availableCultureInfos[0];
    }
}
