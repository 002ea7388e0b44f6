/*
 * Wraps a native parameter-management library behind a lock-guarded cache of Parameter objects
 * keyed by mnemonic. InitializePam verifies the checksums of the database file and the wrapper
 * library and loads the wrapper. It then creates a native instance, loads the device description,
 * and fills the cache with every parameter's types, range, default, unit, decimals, current value
 * and list entries. Getters mostly answer from that cache, while SetParameterCurrentValue writes
 * through the native instance and then refreshes the affected entries. The native handle and the
 * library handle are shared by every method, and FinalizePam releases them before another load or
 * at shutdown.
 */
using ArchitectureLayer.Architecture;
using DllCheckSumManager;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ATV320Interpreter
{
    /// <summary>
    /// Holds at most one native instance at a time. Nothing here clears the parameter dictionary,
    /// so entries from an earlier load stay when InitializePam runs again, and ReadParametersList
    /// only adds mnemonics it has not seen.
    /// </summary>
    public class ATV320Interpreter : IATV320Interpreter
    {
        // <Added the modification for the Dynacase -- To enable and disable consistencyCheck>
        #region Added the modification for the Dynacase

        public bool ConsistencyDisabled { get; private set; }

        #endregion  

        /// <summary>
        /// Serialises access to the native instance and the cache. Nested calls, such as
        /// GetParameterDisplayedMinValue calling GetNumericalParameterMinValue or
        /// UpdateUnitNameParameter calling getParameterType, work because a C# lock is re-entrant
        /// on the thread that holds it.
        /// </summary>
        private Object AccessLock = new object();
        /// <summary>
        /// Native instance handle passed to every Wrapper call; IntPtr.Zero means no instance is
        /// loaded, and FinalizePam always puts it back to zero.
        /// </summary>
        private IntPtr m_pParamterMangement = IntPtr.Zero;
        /// <summary>
        /// A Parameter can sit under two keys, its Mnemo and its PS3Mnemo, both pointing to the
        /// same object, so an update made through one key shows through the other; keys are kept in
        /// the order of the default string comparer.
        /// </summary>
        private SortedDictionary<string, Parameter> m_dicoParameterByMenmo;
        /// <summary>
        /// InitializeParametersProperties checks this list to map native type code 5 to LIST_TYPE
        /// instead of MULTIPLE_LIST_TYPE.
        /// </summary>
        private List<string> m_listFakeMultiListParam;
        //monitoredparameter
        private List<string> monitoredParameters = new List<string>();

        // <Added the modification for the Dynacase -- To avoid the assertion at the end of the software>
        #region Added the modification for the Dynacase

        private IntPtr wrapperDllHandle = IntPtr.Zero;
        /// <summary>
        /// When null, no archive extraction or isolated-storage cleanup happens and the database
        /// file is opened from beside the assembly.
        /// </summary>
        private IKernel kernel;
        /// <summary>
        /// Maps a native instance handle to the temporary file extracted for it, so FinalizePam can
        /// delete that file from isolated storage when the instance goes away.
        /// </summary>
        private Dictionary<IntPtr, string> m_gpDLL;

        #endregion

        /// <summary>
        /// Only stores the kernel and creates empty collections; no native code is loaded until
        /// InitializePam runs.
        /// </summary>
        public ATV320Interpreter(IKernel _kernel)
        {
            kernel = _kernel;
            m_dicoParameterByMenmo = new SortedDictionary<string, Parameter>();
            m_listFakeMultiListParam = new List<string>();
            m_gpDLL = new Dictionary<IntPtr, string>();
        }

        /// <summary>
        /// Returns true only when both checksums pass, the wrapper library loads, a native instance
        /// is created and its device description loads. The ushort arguments and the product name
        /// are handed unchanged to LoadDeviceDescription, which writes them into the fresh instance
        /// before factory settings are applied.
        /// </summary>
        public bool InitializePam(
            string gpDllPath,
            ushort ncvValue, ushort vcalValue, ushort spnValue, ushort SFE1Value,
            ushort SFE2Value, ushort SFE3Value, ushort SFE4Value, ushort PWVUValue,
            ushort C1CTValue, string ProductName, ushort pn0Value, ushort pn1Value,
            ushort pn2Value, ushort o1ctValue, ushort o1cgValue, ushort ctvuValue,
            ushort prtValue)
        {
            bool initialized = false;
            try
            {
                // The whole load runs under the lock, so no reader can see a half-built cache or a
                // handle that is being replaced.
                lock (AccessLock)
                {
                    // An earlier load is released before anything is loaded again.
                    FinalizePam();
                    // <Added the modification for the Dynacase> - Start
                    // <eventually decompress the sandboxed archive>
                    string assemblyPath = Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path);

                    // The wrapper library is always taken from the directory of the executing
                    // assembly, joined with a backslash separator.
                    string wrapperDLLPath =
                        Path.GetDirectoryName(assemblyPath) + "\\ATV320Wrapper.dll";

                    // By default the database file is expected next to the assembly; an extracted
                    // copy replaces this path when the data folder is zipped.
                    string tempWrapperDllPath =
                        Path.GetDirectoryName(assemblyPath) + "\\" + gpDllPath;

                    // Stays null unless extraction ran. Element 0 is the file to open; element 1,
                    // when present, is the temporary file recorded for deletion in FinalizePam.
                    string[] archiveExtractionResults = null;

                    if (kernel != null)
                    {
                        if (kernel.FilesManager.DataFolderZipped)
                        {
                            // A null or empty extraction result keeps the path beside the
                            // assembly.
                            archiveExtractionResults = kernel.FilesManager.ExtractFileToIsoLatedStorage(gpDllPath);
                            if (archiveExtractionResults != null && archiveExtractionResults.Length > 0)
                            {
                                tempWrapperDllPath = archiveExtractionResults[0];
                            }
                        }
                    }
                    // <Added the modification for the Dynacase> - End

                    ValidateDllCheckSum validatedll = new ValidateDllCheckSum();
                    // Both checks must pass. The && short-circuits, so the wrapper library is not
                    // checked when the database file fails; with a false result nothing is loaded
                    // and the method returns false without touching native code.
                    bool checksumValid = validatedll.ValidateChecksum(tempWrapperDllPath, ChecksumManager.PossibleGPHashKeys)
                        && validatedll.ValidateChecksum(wrapperDLLPath, ChecksumManager.PossibleWrapperHashKeys);

                    if (checksumValid)
                    {
                        // <Added the modification for the Dynacase -- To avoid the assertion at the end of the software> - Start
                        // <replace pam_init with its components>
                        wrapperDllHandle = LibraryManager.LibraryLoader(wrapperDLLPath);
                        // <Added the modification for the Dynacase> - End
                    }

                    // <Added the modification for the Dynacase -- To avoid the assertion at the end of the software> - Start
                    if (checksumValid && wrapperDllHandle != IntPtr.Zero)
                    {
                        //  <replace pam_init with its components>---------
                        // pam_init() + part of MyPam_Init from Pam.dll

                        // pam_destroy_instance() + part of MyPam_Free() from Pam.dll
                        Wrapper.pam_destroy_instance(m_pParamterMangement);

                        // pam_create_instance()
                        m_pParamterMangement = Wrapper.pam_create_instance(tempWrapperDllPath);

                        // A zero handle means the library could not build an instance from the
                        // database file; initialized stays false and the load is released below.
                        if (m_pParamterMangement != IntPtr.Zero)
                        {
                            // keep decompressed part of database
                            if (archiveExtractionResults != null && archiveExtractionResults.Length > 1)
                            {
                                // Dictionary.Add throws if this handle is already a key; the
                                // surrounding catch then releases the load and returns false.
                                m_gpDLL.Add(m_pParamterMangement, archiveExtractionResults[1]);
                            }

                            // <Added the modification for the Dynacase> - End
                            if (LoadDeviceDescription(
                                    ncvValue, vcalValue, spnValue, SFE1Value,
                                    SFE2Value, SFE3Value, SFE4Value, PWVUValue,
                                    C1CTValue, ProductName, pn0Value, pn1Value,
                                    pn2Value, o1ctValue, o1cgValue, ctvuValue,
                                    prtValue))
                            {
                                // Order matters. The mnemonic list must exist before types are
                                // read, and types and signedness must be known before the refresh,
                                // because signedness drives unformat16 and the type decides
                                // whether list entries are fetched. Passing true makes list
                                // parameters probe indexes 0 to 254 instead of asking for the
                                // currently allowed values.
                                ReadParametersList();
                                InitializeParametersProperties();
                                // The keys include PS3Mnemo aliases, so a Parameter stored under
                                // two keys is refreshed twice.
                                List<string> lMnemo = new List<string>(m_dicoParameterByMenmo.Keys);
                                UpdateParametersProperties(true, lMnemo);
                                initialized = true;
                            }
                        }

                        // Any failure after the wrapper loaded releases the instance, the library
                        // and the temporary file, so a retry starts from nothing loaded.
                        if (!initialized)
                            FinalizePam();
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed: what was loaded is released and false is reported.
                FinalizePam();
                return false;
            }
            // Also false when a checksum failed or the wrapper did not load; in those cases no
            // native resource was taken after the opening FinalizePam.
            return initialized;
        }

        /// <summary>
        /// On success the whole cache is refreshed with bFirstTime false, so list parameters get
        /// their currently allowed values from the library. On failure consistency is switched off
        /// and on again, and an exception is thrown in every branch, so a false result never
        /// reaches the caller.
        /// </summary>
        public bool ResetToFactorySettings()
        {
            bool retValue = false;
            lock (AccessLock)
            {
                retValue = Wrapper.back_to_factory_settings(m_pParamterMangement);
                if (!retValue)
                {
                    // If either toggle step fails, its own exception is thrown instead of the
                    // generic factory-settings one.
                    retValue = Wrapper.disable_consistency(m_pParamterMangement);
                    if (retValue)
                    {
                        retValue = Wrapper.enable_consistency(m_pParamterMangement);
                        if (!retValue)
                        {
                            throw new ArgumentException("The consistency has not been enable correctly");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("The consistency has not been disbale correctly");
                    }
                    // Reached only when both toggles succeeded; the failed reset is still reported
                    // as an exception.
                    throw new ArgumentException("Exception:The factory settings has failed");
                }
                else
                {
                    List<string> lMnemo = new List<string>(m_dicoParameterByMenmo.Keys);
                    UpdateParametersProperties(false, lMnemo);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Unlike DisableConsistency, this does not check the handle for zero and does not set
        /// ConsistencyDisabled, so SetParameterCurrentValue keeps refreshing every parameter the
        /// library reports as modified.
        /// </summary>
        public bool DisableConsistencyChecks()
        {
            bool retValue = false;
            lock (AccessLock)
            {
                retValue = Wrapper.disable_consistency(m_pParamterMangement);
            }
            return retValue;
        }

        /// <summary>
        /// Unlike EnableConsistency, this leaves ConsistencyDisabled as it was and does not check
        /// the handle for zero.
        /// </summary>
        public bool EnableConsistencyChecks()
        {
            bool retValue = false;
            lock (AccessLock)
            {
                retValue = Wrapper.enable_consistency(m_pParamterMangement);
            }
            return retValue;
        }

        /// <summary>
        /// Releases, in order, the temporary database file, the native instance and the wrapper
        /// library. Exceptions are written to the console and not rethrown. The finally block
        /// always drops the handle's map entry and resets the handle to zero, even when cleanup
        /// threw.
        /// </summary>
        public void FinalizePam()
        {
            try
            {
                lock (AccessLock)
                {
                    // <Added the modification for the Dynacase> - Start

                    // <clean temporary database file>
                    // detruit la configBis et configBis zippée
                    if ((kernel != null) && kernel.FilesManager.DataFolderZipped)
                    {
                        // Only an instance loaded from an archive with a second extraction result
                        // has an entry, so other instances delete nothing.
                        if (m_gpDLL.ContainsKey(m_pParamterMangement))
                        {
                            string filename = m_gpDLL[m_pParamterMangement];
                            kernel.FilesManager.DeleteIsolatedStorageFile(filename);
                        }
                    }
                    // </clean temporary database file>

                    // <replace pam_exit() with its components>
                    Wrapper.pam_destroy_instance(m_pParamterMangement);

                    // The handle is cleared right after unloading, so a second FinalizePam call
                    // does not unload the library again.
                    if (wrapperDllHandle != IntPtr.Zero)
                    {
                        LibraryManager.LibraryUnLoader(wrapperDllHandle);

                        // <Added the modification for the Dynacase -- To avoid the assertion at the end of the software>
                        wrapperDllHandle = IntPtr.Zero;
                    }
                }
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception.ToString());
            }
            finally
            {
                // Runs after the lock has already been released, because the lock block sits
                // inside the try.
                m_gpDLL.Remove(m_pParamterMangement);
                m_pParamterMangement = IntPtr.Zero;
            }
            // <Added the modification for the Dynacase> - End
        }

        /// <summary>
        /// Returns false only when the library fails to load the device description; the results of
        /// the later writes and of the factory reset are ignored. Each value is written as a raw
        /// 16-bit word under a fixed mnemonic, FRY is always set to 1, and factory settings are
        /// then applied to the instance.
        /// </summary>
        private bool LoadDeviceDescription(
            ushort ncvValue,
            ushort vcalValue,
            ushort spnValue,
            ushort SFE1Value,
            ushort SFE2Value,
            ushort SFE3Value,
            ushort SFE4Value,
            ushort PWVUValue,
            ushort C1CTValue,
            string ProductName,
            ushort pn0Value,
            ushort pn1Value,
            ushort pn2Value,
            ushort o1ctValue,
            ushort o1cgValue,
            ushort ctvuValue,
            ushort prtValue)
        {
            bool retValue = false;
            if (Wrapper.load_device_description(m_pParamterMangement))
            {
                // The first nine values and the product name go to the library in this single
                // call; the remaining values are written one at a time below.
                Wrapper.set_NCV_VCAL(m_pParamterMangement, ncvValue, vcalValue, spnValue, SFE1Value, SFE2Value, SFE3Value, SFE4Value, PWVUValue, C1CTValue, ProductName);
                Wrapper.write_value(m_pParamterMangement, pn0Value, "PN0");
                Wrapper.write_value(m_pParamterMangement, pn1Value, "PN1");
                Wrapper.write_value(m_pParamterMangement, pn2Value, "PN2");
                Wrapper.write_value(m_pParamterMangement, o1ctValue, "O1CT");
                Wrapper.write_value(m_pParamterMangement, o1cgValue, "O1CG");
                Wrapper.write_value(m_pParamterMangement, ctvuValue, "CTVU");
                Wrapper.write_value(m_pParamterMangement, prtValue, "PRT");
                Wrapper.write_value(m_pParamterMangement, 1, "FRY");
                Wrapper.back_to_factory_settings(m_pParamterMangement);
                retValue = true;
            }

            return retValue;
        }

        /// <summary>
        /// Gets one '|'-separated string of mnemonics from the library and creates one Parameter
        /// for each mnemonic not yet cached. Each new parameter is also registered under its
        /// PS3Mnemo when that key is free, so a lookup by either name reaches the same object. Any
        /// exception ends the loop silently and keeps the parameters added so far.
        /// </summary>
        private void ReadParametersList()
        {
            string allParamMnemos = string.Empty;
            try
            {
                IntPtr dllparam = IntPtr.Zero;
                dllparam = Wrapper.get_all_parameters_mnemos(m_pParamterMangement);
                // A zero pointer leaves the string empty; splitting it gives a single empty entry,
                // so a Parameter with an empty mnemonic is added.
                if (dllparam != IntPtr.Zero)
                {
                    allParamMnemos = Marshal.PtrToStringAnsi(dllparam);
                    // The native buffer is released only after PtrToStringAnsi has copied it into
                    // a managed string.
                    Wrapper.ReleaseStringMemory(m_pParamterMangement, dllparam);
                }

                List<string> lMnemo = RetrieveMnemoListFromString(allParamMnemos);
                foreach (string mnemo in lMnemo)
                {
                    if (!m_dicoParameterByMenmo.ContainsKey(mnemo))
                    {
                        Parameter param = new Parameter();

                        param.Mnemo = mnemo;
                        m_dicoParameterByMenmo.Add(param.Mnemo, param);

                        // When another parameter already owns this key, the alias is skipped, so
                        // the first mnemonic in list order to claim a PS3Mnemo keeps it.
                        string ps3Mnemo = param.PS3Mnemo;
                        if (!m_dicoParameterByMenmo.ContainsKey(ps3Mnemo))
                        {
                            m_dicoParameterByMenmo.Add(ps3Mnemo, param);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Keeps the first occurrence of each entry in its original order, without trimming, then
        /// removes the 'XXX' and 'XXX ' entries. Example: 'ACC|DEC|ACC|XXX' gives ACC, DEC.
        /// De-duplication uses List.Contains, so the cost grows with the square of the entry count.
        /// </summary>
        private List<string> RetrieveMnemoListFromString(string pBuffer)
        {
            // Split string on '|'. 
            string[] words = pBuffer.Split('|');

            List<string> allMnemo = new List<string>();
            foreach (string mnemo in words)
            {
                if (!allMnemo.Contains(mnemo))
                {
                    allMnemo.Add(mnemo);
                }
            }
            allMnemo.Remove("XXX");
            allMnemo.Remove("XXX ");

            return allMnemo;
        }

        /// <summary>
        /// Same as RetrieveMnemoListFromString except that every entry is trimmed first, so ' ACC'
        /// and 'ACC' count as one entry; used for the list of parameters changed by the last write.
        /// </summary>
        private List<string> RetrieveMnemoListFromStringForPS3(string pBuffer)
        {
            // Split string on '|'. 
            string[] words = pBuffer.Split('|');

            for (int i = 0; i < words.Length; i++)
            {
                words[i] = words[i].Trim();
            }

            List<string> allMnemo = new List<string>();
            foreach (string mnemo in words)
            {
                if (!allMnemo.Contains(mnemo))
                {
                    allMnemo.Add(mnemo);
                }
            }
            allMnemo.Remove("XXX");
            allMnemo.Remove("XXX ");

            return allMnemo;
        }

        /// <summary>
        /// Asks the library for the type, safety and storage codes of each cached entry and maps
        /// them onto the Parameter enums. When get_types fails, the parameter keeps its earlier
        /// properties and its signedness is not read. An aliased Parameter is visited once per key,
        /// so the same calls run twice for it.
        /// </summary>
        private void InitializeParametersProperties()
        {
            foreach (KeyValuePair<string, Parameter> kvp in m_dicoParameterByMenmo)
            {
                Parameter param = kvp.Value;
                if (param != null)
                {
                    int iParamType = 0;
                    int iParamSafetyType = 0;
                    int iStorageType = 0;

                    if (Wrapper.get_types(m_pParamterMangement, ref iParamType, ref iParamSafetyType, ref iStorageType, param.Mnemo))
                    {
                        switch (iParamType)
                        {
                            case 1:
                                param.Type = Parameter.enumType.NUMERICAL_TYPE;
                                break;
                            case 2:
                                param.Type = Parameter.enumType.LIST_TYPE;
                                break;
                            case 3:
                                param.Type = Parameter.enumType.MIXED_TYPE;
                                break;
                            case 4:
                                param.Type = Parameter.enumType.REGISTER_TYPE;
                                break;
                            case 5:
                                // Type code 5 becomes a single-choice list for mnemonics found in
                                // m_listFakeMultiListParam, and a multiple-choice list otherwise.
                                if (m_listFakeMultiListParam.Contains(param.Mnemo))
                                    param.Type = Parameter.enumType.LIST_TYPE;
                                else
                                    param.Type = Parameter.enumType.MULTIPLE_LIST_TYPE;
                                break;
                            default:
                                param.Type = Parameter.enumType.UNKNOWN_TYPE;
                                break;
                        }

                        switch (iParamSafetyType)
                        {
                            case 1:
                                param.SafetyType = Parameter.enumSafetyType.MONITORING_SAFETY_TYPE;
                                break;
                            case 2:
                                param.SafetyType = Parameter.enumSafetyType.SETTING_SAFETY_TYPE;
                                break;
                            case 3:
                                param.SafetyType = Parameter.enumSafetyType.CONFIG_SAFETY_TYPE;
                                break;
                            case 4:
                                param.SafetyType = Parameter.enumSafetyType.COMMAND_SAFETY_TYPE;
                                break;
                            case 5:
                                param.SafetyType = Parameter.enumSafetyType.IDENT_SAFETY_TYPE;
                                break;
                            default:
                                param.SafetyType = Parameter.enumSafetyType.UNKNOWN_SAFETY_TYPE;
                                break;
                        }
                        switch (iStorageType)
                        {
                            case 1:
                                param.StorageType = Parameter.enumStorageType.EEPCUSTOMER_STORAGE_TYPE;
                                break;
                            case 2:
                                param.StorageType = Parameter.enumStorageType.EEPPOWER_STORAGE_TYPE;
                                break;
                            case 3:
                                param.StorageType = Parameter.enumStorageType.EEPCTRL_STORAGE_TYPE;
                                break;
                            default:
                                // Any storage code other than 1 to 3, including 0, maps to RAM
                                // storage.
                                param.StorageType = Parameter.enumStorageType.RAM_STORAGE_TYPE;
                                break;
                        }

                        bool bParamIsSigned = false;
                        // The result of is_signed is not checked; if the call leaves the flag
                        // alone, the parameter is treated as unsigned. Signedness decides whether
                        // unformat16 and format16 use short or ushort semantics.
                        Wrapper.is_signed(m_pParamterMangement, ref bParamIsSigned, param.Mnemo);
                        param.IsSigned = bParamIsSigned;
                        if (param.IsSigned)
                        {
                            param.ValueType = Parameter.enumValueType.SHORT_VALUE_TYPE;
                        }
                        else
                        {
                            param.ValueType = Parameter.enumValueType.UNSIGNED_SHORT_VALUE_TYPE;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the listed mnemonics from the library and skips unknown mnemonics and null
        /// entries; every caller here already holds AccessLock. The unit must be read before the
        /// decimals, because UpdateNbDecimalParameter rebuilds the unit name from the decimal
        /// count. Only list, mixed and multiple-list parameters fetch possible values, and
        /// bFirstTime chooses how they are enumerated.
        /// </summary>
        private void UpdateParametersProperties(bool bFirstTime, List<string> listMnemoParametersToUpdate)
        {
            foreach (string mnemo in listMnemoParametersToUpdate)
            {
                if (m_dicoParameterByMenmo.ContainsKey(mnemo))
                {
                    Parameter param = m_dicoParameterByMenmo[mnemo];
                    if (param != null)
                    {
                        UpdateMinAndMaxValueParameter(param);
                        UpdateDefaultValueParameter(param);
                        UpdateUnitNameParameter(param);
                        UpdateNbDecimalParameter(param);
                        UpdateCurrentValue(param);

                        if (param.Type == Parameter.enumType.LIST_TYPE ||
                            param.Type == Parameter.enumType.MIXED_TYPE ||
                            param.Type == Parameter.enumType.MULTIPLE_LIST_TYPE)
                        {
                            UpdatePossibleValues(param, bFirstTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the cached bounds, so a failed get_range keeps them. On success the raw
        /// words go through unformat16; for example, a signed parameter reporting 65436 gets a
        /// minimum of -100.
        /// </summary>
        private void UpdateMinAndMaxValueParameter(Parameter param)
        {
            int minValue = param.MinValue;
            int maxValue = param.MaxValue;

            ushort uiMin = 0;
            ushort uiMax = 0;
            if (Wrapper.get_range(m_pParamterMangement, ref uiMin, ref uiMax, param.Mnemo))
            {
                minValue = unformat16(uiMin, param);
                maxValue = unformat16(uiMax, param);
            }
            param.MinValue = minValue;
            param.MaxValue = maxValue;
        }

        /// <summary>
        /// Same pattern as the range: a failed library call keeps the cached default.
        /// </summary>
        private void UpdateDefaultValueParameter(Parameter param)
        {
            int defaultValue = param.DefaultValue;
            ushort uiDef = 0;
            if (Wrapper.get_default_value(m_pParamterMangement, ref uiDef, param.Mnemo))
            {
                defaultValue = unformat16(uiDef, param);
            }
            param.DefaultValue = defaultValue;
        }

        /// <summary>
        /// Only numerical and mixed parameters ask the library for a unit, and a zero pointer keeps
        /// the previous unit name. Other types keep whatever unit name they already had, which
        /// UpdateNbDecimalParameter still reformats.
        /// </summary>
        private void UpdateUnitNameParameter(Parameter param)
        {
            if (getParameterType(param.Mnemo) == Parameter.enumType.NUMERICAL_TYPE ||
                getParameterType(param.Mnemo) == Parameter.enumType.MIXED_TYPE)
            {
                IntPtr ptrUnitStr = IntPtr.Zero;
                string unitStr = null;
                Wrapper.get_unit_mnemonic(m_pParamterMangement, param.Mnemo, ref ptrUnitStr);
                if (ptrUnitStr != IntPtr.Zero)
                {
                    unitStr = Marshal.PtrToStringAnsi(ptrUnitStr);
                    param.UnitName = unitStr;
                }
            }
        }

        /// <summary>
        /// Stores the decimal count, then rebuilds the unit name from its part before the first '_'
        /// (the whole name when '_' is absent or first), followed by '_', then '0_' plus one extra
        /// '0' per decimal beyond the first, then '1'. Example: unit 'S' with 2 decimals gives
        /// 'S_0_01' and with 0 decimals gives 'S_1'. Running it again on 'S_0_01' cuts back to 'S'
        /// and rebuilds the same string.
        /// </summary>
        private void UpdateNbDecimalParameter(Parameter param)
        {
            int nbDecimal = 0;
            Wrapper.get_number_of_decimals(m_pParamterMangement, ref nbDecimal, param.Mnemo);
            param.NbDecimal = (uint)nbDecimal;

            if (!param.UnitName.Equals(""))
            {
                int index = param.UnitName.IndexOf('_');
                string sUnit;
                if (index > 0)
                    sUnit = param.UnitName.Substring(0, index);
                else
                    sUnit = param.UnitName;
                sUnit += "_";
                if (nbDecimal > 0)
                {
                    sUnit += "0_";
                    for (uint i = 1; i < param.NbDecimal; i++)
                        sUnit += "0";
                }
                sUnit += "1";
                param.UnitName = sUnit;
            }
        }

        /// <summary>
        /// Reads the library value for every parameter not in monitoredParameters, and always for
        /// RPI and COD. Other monitored parameters keep the cached value, which
        /// SetParameterCurrentValue sets directly. A failed read also keeps the cached value.
        /// </summary>
        private void UpdateCurrentValue(Parameter param)
        {
            if (param.Mnemo.Equals("RPI") || !monitoredParameters.Contains(param.Mnemo) || param.Mnemo == "COD") // cast bug if add an XIL parameter or a COD
            {
                int value = param.CurrentValue;
                ushort uiValue = 0;
                if (Wrapper.read_value(m_pParamterMangement, ref uiValue, param.Mnemo))
                {
                    value = unformat16(uiValue, param);
                }
                param.CurrentValue = value;
            }
        }

        /// <summary>
        /// A fresh dictionary is built on every call, and PossibleValues and the dictionary name
        /// are replaced only when the lookup succeeds; otherwise the old entries stay.
        /// </summary>
        private void UpdatePossibleValues(Parameter param, bool bFirstTime)
        {
            Dictionary<int, string> dicoValue = new Dictionary<int, string>();
            int number = 0;
            string sDicoName = "";

            if (getParameterAuthorizedValues(param.Mnemo, ref dicoValue, ref number, ref sDicoName, bFirstTime))
            {
                param.PossibleValues = dicoValue;
                param.PossibleValuesDicoName = sDicoName;
            }
        }

        /// <summary>
        /// Fetches the label for one list index and adds it to dicoValues. A label shaped
        /// 'NAME#TEXT' sets sDicoName to NAME and stores TEXT under the index; a plain label is
        /// stored only if it differs from the mnemonic and the index is new. Example: 'ACT#Active'
        /// for index 3 gives sDicoName 'ACT' and entry 3 → 'Active'. The '#' branch uses
        /// Dictionary.Add, which throws when the index is already present.
        /// </summary>
        public void SetOneListMnemonic(int iIndex, string sMnemo, ref string sDicoName, ref Dictionary<int, string> dicoValues)
        {
            lock (AccessLock)
            {
                try
                {
                    IntPtr dllMnemo = IntPtr.Zero;
                    Wrapper.get_one_list_mnemonic(m_pParamterMangement, iIndex, sMnemo, ref dllMnemo);
                    if (dllMnemo != IntPtr.Zero)
                    {
                        string sValue = Marshal.PtrToStringAnsi(dllMnemo);
                        // A '#' at position 0 does not count as a prefix, so such a label goes to
                        // the plain branch and is stored whole.
                        int index = sValue.IndexOf('#');
                        if (index > 0)
                        {
                            sDicoName = sValue.Substring(0, index);
                            dicoValues.Add(iIndex, sValue.Substring(index + 1));
                        }
                        else if (!sValue.Equals(sMnemo) && !dicoValues.ContainsKey(iIndex))
                        {
                            dicoValues.Add(iIndex, sValue);
                        }
                    }
                }
                catch
                {
                    // Rethrows the original exception; leaving the lock block releases the lock.
                    throw;
                }
            }
        }

        /// <summary>
        /// Fills dicoValues for list, multiple-list and mixed parameters and returns true when the
        /// library call that opens each branch succeeds; other types return false and change
        /// nothing. The indexer lookup throws KeyNotFoundException for an unknown mnemonic, so the
        /// caller passes only cached keys.
        /// </summary>
        private bool getParameterAuthorizedValues(string sMnemo, ref Dictionary<int, string> dicoValues, ref int nvalues, ref string sDicoName, bool bFirstTime)
        {
            bool bRet = false;
            Parameter param = m_dicoParameterByMenmo[sMnemo];

            switch (param.Type)
            {
                case Parameter.enumType.LIST_TYPE:
                case Parameter.enumType.MULTIPLE_LIST_TYPE:
                    // On the first pass every index from 0 to 254 is probed whatever count the
                    // library reported, so the dictionary ends up with each index that has a
                    // label. Later passes ask only for the indexes currently allowed.
                    if (bFirstTime)
                    {
                        int number = 0;
                        if (Wrapper.get_number_of_list_mnemonics(m_pParamterMangement, ref number, param.Mnemo))
                        {
                            for (uint i = 0; i < 255; i++)
                            {
                                SetOneListMnemonic((int)i, param.Mnemo, ref sDicoName, ref dicoValues);
                            }

                            // When no label carried a 'NAME#' prefix, the mnemonic itself names
                            // the value dictionary.
                            if (sDicoName.Equals(""))
                            {
                                sDicoName = param.Mnemo;
                            }
                            bRet = true;
                        }
                    }
                    else
                    {
                        IntPtr ptrListValue = IntPtr.Zero;
                        if (Wrapper.get_possible_list_values(m_pParamterMangement, ref nvalues, ref ptrListValue, param.Mnemo))
                        {
                            if (nvalues > 0)
                            {
                                // The library hands back nvalues 16-bit indexes, which are copied
                                // into a managed short array and widened to int for
                                // SetOneListMnemonic. A count of 0 still returns true, which
                                // replaces the cached possible values with an empty dictionary.
                                short[] possibleIndexes = new short[nvalues];

                                // This call copies the unmanaged data to the managed array
                                Marshal.Copy(ptrListValue, possibleIndexes, 0, nvalues);

                                foreach (int iIndex in possibleIndexes)
                                {
                                    SetOneListMnemonic(iIndex, param.Mnemo, ref sDicoName, ref dicoValues);
                                }
                            }

                            bRet = true;
                        }
                    }
                    break;

                case Parameter.enumType.MIXED_TYPE:
                    if (Wrapper.get_number_of_mixed_mnemonics(m_pParamterMangement, ref nvalues, param.Mnemo))
                    {
                        ushort uiValue;
                        for (int i = 0; i < nvalues; i++)
                        {
                            uiValue = 0;
                            string sValue = string.Empty;
                            int index;
                            IntPtr dllMnemo = IntPtr.Zero;
                            // Each mixed entry returns its raw value through uiValue and its label
                            // through the pointer; a zero pointer gives an empty label.
                            dllMnemo = Wrapper.get_one_mixed_specific_value(m_pParamterMangement, ref uiValue, i, param.Mnemo);
                            if (dllMnemo != IntPtr.Zero)
                            {
                                sValue = Marshal.PtrToStringAnsi(dllMnemo);
                            }

                            // With no '#', IndexOf gives -1 and Substring(0) keeps the whole
                            // label; with '#' first, Substring(1) drops only that character. The
                            // key is the raw value after unformat16, so two entries with the same
                            // value make Add throw.
                            index = sValue.IndexOf('#');
                            if (index > 0)
                            {
                                sDicoName = sValue.Substring(0, index);
                            }
                            dicoValues.Add(unformat16(uiValue, param), sValue.Substring(index + 1));
                        }

                        if (sDicoName.Equals(""))
                        {
                            sDicoName = param.Mnemo;
                        }
                        bRet = true;
                    }
                    break;
                default:
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// Converts a raw 16-bit word into the value the cache stores: signed parameters
        /// reinterpret it as short, others keep 0 to 65535. Example: 0xFFFF gives -1 when signed
        /// and 65535 when unsigned.
        /// </summary>
        private int unformat16(ushort value, Parameter param)
        {
            if (param.IsSigned)
            {
                return (short)value;
            }
            return value;
        }

        /// <summary>
        /// Converts a cached value back into the 16-bit word the library expects, clamping
        /// out-of-range input. Signed: below -32768 becomes 32768, the bit pattern of -32768; above
        /// 32767 becomes 32767; anything else becomes its short bit pattern, so -1 gives 65535.
        /// Unsigned: above 65535 becomes 65535, and a negative value is cast directly, so -1 gives
        /// 65535 in an unchecked context.
        /// </summary>
        private ushort format16(int value, Parameter param)
        {
            ushort uiValue = 0;
            if (param.IsSigned)
            {
                if (value < -32768)
                    uiValue = 32768;
                else if ((value < 0) && (value >= -32768))
                    uiValue = (ushort)((short)value);
                else if ((value >= 0) && (value <= 32767))
                    uiValue = (ushort)((short)value);
                else if (value > 32767)
                    uiValue = 32767;
            }
            else
            {
                if (value > 65535)
                {
                    uiValue = 65535;
                }
                else
                {
                    uiValue = (ushort)value;
                }
            }
            return uiValue;
        }

        /// <summary>
        /// Returns every key with a non-null Parameter, so aliased parameters appear under both
        /// names, in sorted key order.
        /// </summary>
        public List<string> getParametersMnemo()
        {
            List<string> ret = new List<string>();
            lock (AccessLock)
            {
                foreach (KeyValuePair<string, Parameter> kvp in m_dicoParameterByMenmo)
                {
                    if (kvp.Value != null)
                        ret.Add(kvp.Key);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns UNKNOWN_TYPE for a mnemonic that is not cached.
        /// </summary>
        public Parameter.enumType getParameterType(string sMnemo)
        {
            Parameter.enumType ret = Parameter.enumType.UNKNOWN_TYPE;
            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    ret = m_dicoParameterByMenmo[sMnemo].Type;
                }
            }
            return ret;
        }

        public bool IsParameterSigned(string sMnemo)
        {
            bool ret = false;
            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    ret = m_dicoParameterByMenmo[sMnemo].IsSigned;
                }
            }
            return ret;
        }

        /// <summary>
        /// Like the other cached numeric getters, returns 0 for an unknown mnemonic, which cannot
        /// be told apart from a real value of 0.
        /// </summary>
        public int GetNumericalParameterMinValue(string sMnemo)
        {
            int ret = 0;
            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    ret = m_dicoParameterByMenmo[sMnemo].MinValue;
                }
            }
            return ret;
        }

        public int GetNumericalParameterMaxValue(string sMnemo)
        {
            int ret = 0;
            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    ret = m_dicoParameterByMenmo[sMnemo].MaxValue;
                }
            }
            return ret;
        }

        public int GetParameterDefaultValue(string sMnemo)
        {
            int ret = 0;
            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    ret = m_dicoParameterByMenmo[sMnemo].DefaultValue;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns an empty string for an unknown mnemonic. After a load, the unit carries the
        /// decimal suffix built by UpdateNbDecimalParameter, such as 'S_0_01'.
        /// </summary>
        public string GetParameterUnitName(string sMnemo)
        {
            string ret = "";
            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    ret = m_dicoParameterByMenmo[sMnemo].UnitName;
                }
            }
            return ret;
        }

        public uint GetParameterNumberOfDecimal(string sMnemo)
        {
            uint ret = 0;
            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    ret = m_dicoParameterByMenmo[sMnemo].NbDecimal;
                }
            }
            return ret;
        }

        /// <summary>
        /// True only for NUMERICAL_TYPE, so mixed parameters return false even though they also
        /// carry numeric values.
        /// </summary>
        public bool IsNumericalType(string sMnemo)
        {
            bool ret = false;
            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                if (m_dicoParameterByMenmo[sMnemo].Type == Parameter.enumType.NUMERICAL_TYPE)
                    ret = true;
            }
            return ret;
        }

        public int GetParameterCurrentValue(string sMnemo)
        {
            int ret = 0;
            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    ret = m_dicoParameterByMenmo[sMnemo].CurrentValue;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when the new value differs from the cached one and was applied; an
        /// equal value returns false without any library call. The comparison runs on format16
        /// results, so for an unsigned parameter 70000 and a cached 65535 both give 65535, count as
        /// equal, and nothing is written.
        /// </summary>
        public bool SetParameterCurrentValue(string sMnemo, int value)
        {
            bool bReturn = false;
            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                lock (AccessLock)
                {
                    Parameter param = m_dicoParameterByMenmo[sMnemo];

                    ushort uiValue = format16(value, param);
                    ushort uiCurValue = format16(param.CurrentValue, param);
                    if (uiValue != uiCurValue)
                    {
                        // do not have authority to write monitor paramater. so return false
                        if (param.Mnemo.Equals("RPI") || !monitoredParameters.Contains(param.Mnemo) || param.Mnemo == "COD") // cast bug if add an XIL parameter or a COD
                        {
                            // A write the library rejects returns false and leaves the cache
                            // unchanged.
                            if (Wrapper.write_value(m_pParamterMangement, uiValue, param.Mnemo))
                            {
                                List<string> parametersToUpdate = null;
                                // With consistency off, the library does not recompute other
                                // parameters, so only the written one is refreshed from the library.
                                // With consistency on, every parameter the write touched is refreshed.
                                if (ConsistencyDisabled)
                                {
                                    parametersToUpdate = new List<string> { param.Mnemo };
                                }
                                else
                                {
                                    // The returned names may include aliases or mnemonics that are
                                    // not cached; UpdateParametersProperties skips the unknown
                                    // ones.
                                    parametersToUpdate = GetParametersThatHaveBeenModified();
                                }
                                UpdateParametersProperties(false, parametersToUpdate);

                                bReturn = true;
                            }
                        }
                        else
                        {
                            // Monitored parameters other than RPI and COD are never written to the
                            // library. The requested value is stored in the cache as given,
                            // without format16 clamping, and the refresh below does not overwrite
                            // it because UpdateCurrentValue skips them.
                            param.CurrentValue = value;

                            List<string> parametersToUpdate = new List<string> { param.Mnemo };
                            UpdateParametersProperties(false, parametersToUpdate);
                            bReturn = true;
                        }
                    }
                }
            }
            return bReturn;
        }

        // <Added the modification for the Dynacase -- To update the modified value>
        #region Added the modification for the Dynacase

        public void UpdateModifiedParameterProperties(List<string> parametersToUpdate)
        {
            // Refreshes the given mnemonics from the library under the lock; since bFirstTime is
            // false, list parameters get their currently allowed values.
            lock (AccessLock)
            {
                UpdateParametersProperties(false, parametersToUpdate);
            }
        }

        #endregion  

        /// <summary>
        /// Turns a displayed string into a raw value and writes it through
        /// SetParameterCurrentValue. Numerical and register parameters are parsed and scaled by the
        /// decimal count. List types must match a label exactly or an ArgumentException is thrown.
        /// Mixed types try the labels first and fall back to parsing. Unknown types pass 0 on; an
        /// unknown mnemonic also passes 0, and SetParameterCurrentValue then returns false.
        /// </summary>
        public bool SetParameterDispCurrentValue(string sMnemo, string sValue)
        {
            int value = 0;
            bool found = false;

            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                lock (AccessLock)
                {

                    Parameter param = m_dicoParameterByMenmo[sMnemo];
                    switch (param.Type)
                    {
                        case Parameter.enumType.NUMERICAL_TYPE:
                        case Parameter.enumType.REGISTER_TYPE:
                            // Example: '12.5' for a parameter with 1 decimal becomes 125.
                            value = TransformDisplayedValueToRealValue(sMnemo, sValue);
                            break;

                        case Parameter.enumType.LIST_TYPE:
                        case Parameter.enumType.MULTIPLE_LIST_TYPE:
                            // The match is exact and case-sensitive, and the first matching label
                            // in dictionary order supplies the index.
                            foreach (KeyValuePair<int, string> kvp in param.PossibleValues)
                            {
                                if (kvp.Value.Equals(sValue))
                                {
                                    value = kvp.Key;
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                throw new ArgumentException("The value " + sValue + " is forbidden for the parameter " + sMnemo);
                            }

                            break;

                        case Parameter.enumType.MIXED_TYPE:
                            foreach (KeyValuePair<int, string> kvp in param.PossibleValues)
                            {
                                //"kvp.Value" contains a value like: RUNNING (RUN)
                                if (kvp.Value.Equals(sValue))
                                {
                                    value = kvp.Key;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                // A mixed value that matches no label is parsed as a number, so
                                // text that is not numeric throws FormatException from
                                // Convert.ToDecimal.
                                value = TransformDisplayedValueToRealValue(sMnemo, sValue);
                            }
                            break;

                        case Parameter.enumType.UNKNOWN_TYPE:
                            break;
                    }

                }
            }
            return SetParameterCurrentValue(sMnemo, value);
        }

        /// <summary>
        /// Parses with the invariant culture, so '.' is the only decimal separator, multiplies by
        /// ten once per decimal, then converts to int. Convert.ToInt32 rounds halves to even:
        /// '1.25' with 1 decimal gives 12.5 and then 12. A value beyond int range throws
        /// OverflowException.
        /// </summary>
        public int TransformDisplayedValueToRealValue(string sMnemo, string sDispValue)
        {
            decimal dValue = Convert.ToDecimal(sDispValue, CultureInfo.InvariantCulture);
            uint nbDecimal = GetParameterNumberOfDecimal(sMnemo);
            for (uint i = 0; i < nbDecimal; i++)
            {
                dValue *= 10;
            }
            return Convert.ToInt32(dValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Divides by ten once per decimal in decimal arithmetic, so no binary rounding error
        /// appears. Example: 125 with 2 decimals prints '1.25', and with 0 decimals it prints
        /// '125'.
        /// </summary>
        public string TransformRealValueToDisplayedValue(string sMnemo, int iRealValue)
        {
            decimal dValue = Convert.ToDecimal(iRealValue, CultureInfo.InvariantCulture);
            uint nbDecimal = GetParameterNumberOfDecimal(sMnemo);
            for (uint i = 0; i < nbDecimal; i++)
            {
                dValue /= 10;
            }
            return Convert.ToString(dValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Keeps a reference to the caller's list, so later changes to that list change which
        /// parameters UpdateCurrentValue and SetParameterCurrentValue treat as monitored.
        /// </summary>
        public void SetMonitoredParameters(List<string> monitoredParameters)
        {
            this.monitoredParameters = monitoredParameters;
        }

        /// <summary>
        /// Gives the same answer as IsParameterSigned: false for an unknown mnemonic.
        /// </summary>
        public bool GetParameterSignedStatus(string sMnemo)
        {
            bool value = false;
            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                value = m_dicoParameterByMenmo[sMnemo].IsSigned;
            }
            return value;
        }

        /// <summary>
        /// Returns null for an unknown mnemonic; otherwise the 'NAME#' prefix found in the labels,
        /// or the mnemonic when there was none.
        /// </summary>
        public string GetParameterPossibleValuesDicoName(string sMnemo)
        {
            string value = null;

            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                value = m_dicoParameterByMenmo[sMnemo].PossibleValuesDicoName;
            }

            return value;
        }

        /// <summary>
        /// Returns null for an unknown mnemonic. For list types the keys are list indexes; for
        /// mixed types they are raw values after unformat16.
        /// </summary>
        public Dictionary<int, string> GetParameterPossibleValues(string sMnemo)
        {
            Dictionary<int, string> value = null;

            lock (AccessLock)
            {
                if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
                {
                    value = m_dicoParameterByMenmo[sMnemo].PossibleValues;
                }
            }

            return value;
        }

        /// <summary>
        /// Clears the flag on every entry; aliased parameters are visited once per key.
        /// </summary>
        public void ResetModifiedParameterStatus()
        {
            foreach (KeyValuePair<string, Parameter> kvp in m_dicoParameterByMenmo)
            {
                kvp.Value.ParameterModifiedStatus = false;
            }
        }

        /// <summary>
        /// Collects the keys whose flag is set and clears each flag in the same pass. An aliased
        /// Parameter is reported only under the first of its keys in sorted order, because the
        /// shared object's flag is already cleared when the second key is reached.
        /// </summary>
        public List<string> GetModifiedParametersAndReset()
        {
            List<string> modifparams = new List<string>();

            foreach (KeyValuePair<string, Parameter> kvp in m_dicoParameterByMenmo)
            {
                if (kvp.Value.ParameterModifiedStatus)
                {
                    modifparams.Add(kvp.Key);
                    kvp.Value.ParameterModifiedStatus = false;
                }
            }

            return modifparams;
        }

        /// <summary>
        /// Asks the library which parameters its last write changed, copies the '|'-separated
        /// string before releasing the native buffer, and returns the trimmed, de-duplicated names.
        /// A zero pointer gives a list holding one empty string.
        /// </summary>
        public List<string> GetParametersThatHaveBeenModified()
        {
            string allParamMnemos = string.Empty;
            lock (AccessLock)
            {
                IntPtr dllparam = IntPtr.Zero;
                dllparam = Wrapper.get_parameters_modified_during_the_last_writing_of_parameter_value(m_pParamterMangement);
                if (dllparam != IntPtr.Zero)
                {
                    allParamMnemos = Marshal.PtrToStringAnsi(dllparam);
                    Wrapper.ReleaseStringMemory(m_pParamterMangement, dllparam);
                }
            }
            return RetrieveMnemoListFromStringForPS3(allParamMnemos);
        }

        /// <summary>
        /// Only numerical and mixed parameters have a displayed minimum; other types throw, and an
        /// unknown mnemonic returns an empty string. Example: a raw minimum of -100 with 1 decimal
        /// displays as '-10'.
        /// </summary>
        public string GetParameterDisplayedMinValue(string sMnemo)
        {
            string result = string.Empty;

            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                switch (m_dicoParameterByMenmo[sMnemo].Type)
                {
                    case Parameter.enumType.NUMERICAL_TYPE:
                    case Parameter.enumType.MIXED_TYPE:
                        int MinValue = GetNumericalParameterMinValue(sMnemo);
                        result = TransformRealValueToDisplayedValue(sMnemo, MinValue);
                        break;
                    case Parameter.enumType.UNKNOWN_TYPE:
                    case Parameter.enumType.LIST_TYPE:
                    case Parameter.enumType.REGISTER_TYPE:
                    case Parameter.enumType.MULTIPLE_LIST_TYPE:
                        throw new Exception("This kind of parameter has not min value");
                }
            }

            return result;
        }

        /// <summary>
        /// Mirrors the minimum: the same types are accepted, and an unknown mnemonic gives the same
        /// empty result.
        /// </summary>
        public string GetParameterDisplayedMaxValue(string sMnemo)
        {
            string result = string.Empty;

            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                switch (m_dicoParameterByMenmo[sMnemo].Type)
                {
                    case Parameter.enumType.NUMERICAL_TYPE:
                    case Parameter.enumType.MIXED_TYPE:
                        int MaxValue = GetNumericalParameterMaxValue(sMnemo);
                        result = TransformRealValueToDisplayedValue(sMnemo, MaxValue);
                        break;
                    case Parameter.enumType.UNKNOWN_TYPE:
                    case Parameter.enumType.LIST_TYPE:
                    case Parameter.enumType.REGISTER_TYPE:
                    case Parameter.enumType.MULTIPLE_LIST_TYPE:
                        throw new Exception("This kinf of parameter has not max value");
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the minimum and maximum, other types do not throw; they show the raw default as
        /// an integer string, such as a list index.
        /// </summary>
        public string GetParameterDisplayedDefaultValue(string sMnemo)
        {
            string result = string.Empty;

            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                switch (m_dicoParameterByMenmo[sMnemo].Type)
                {
                    case Parameter.enumType.NUMERICAL_TYPE:
                    case Parameter.enumType.MIXED_TYPE:
                        int DefaultValue = GetParameterDefaultValue(sMnemo);
                        result = TransformRealValueToDisplayedValue(sMnemo, DefaultValue);
                        break;
                    case Parameter.enumType.UNKNOWN_TYPE:
                    case Parameter.enumType.LIST_TYPE:
                    case Parameter.enumType.REGISTER_TYPE:
                    case Parameter.enumType.MULTIPLE_LIST_TYPE:
                        result = GetParameterDefaultValue(sMnemo).ToString();
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Formats a caller-supplied raw value the same way GetParameterDisplayedCurrentValue
        /// formats the cached one.
        /// </summary>
        public string GetParameterDisplayedValue(string sMnemo, int curValue)
        {
            string result = string.Empty;

            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                switch (m_dicoParameterByMenmo[sMnemo].Type)
                {
                    case Parameter.enumType.NUMERICAL_TYPE:
                    case Parameter.enumType.MIXED_TYPE:
                        result = TransformRealValueToDisplayedValue(sMnemo, curValue);
                        break;
                    case Parameter.enumType.UNKNOWN_TYPE:
                    case Parameter.enumType.LIST_TYPE:
                    case Parameter.enumType.REGISTER_TYPE:
                    case Parameter.enumType.MULTIPLE_LIST_TYPE:
                        result = curValue.ToString();
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Numerical and mixed values are scaled by their decimals; other types show the raw cached
        /// integer.
        /// </summary>
        public string GetParameterDisplayedCurrentValue(string sMnemo)
        {
            string result = string.Empty;

            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                switch (m_dicoParameterByMenmo[sMnemo].Type)
                {
                    case Parameter.enumType.NUMERICAL_TYPE:
                    case Parameter.enumType.MIXED_TYPE:
                        int CurrentValue = GetParameterCurrentValue(sMnemo);
                        result = TransformRealValueToDisplayedValue(sMnemo, CurrentValue);
                        break;
                    case Parameter.enumType.UNKNOWN_TYPE:
                    case Parameter.enumType.LIST_TYPE:
                    case Parameter.enumType.REGISTER_TYPE:
                    case Parameter.enumType.MULTIPLE_LIST_TYPE:
                        result = GetParameterCurrentValue(sMnemo).ToString();
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Same string as GetParameterUnitName, but null instead of empty for an unknown mnemonic.
        /// </summary>
        public string getParameterUnitId(string sMnemo)
        {
            string retValue = null;

            if (m_dicoParameterByMenmo.ContainsKey(sMnemo))
            {
                retValue = m_dicoParameterByMenmo[sMnemo].UnitName;
            }

            return retValue;
        }

        /// <summary>
        /// Unlike DisableConsistencyChecks, this skips the library call when no instance is loaded
        /// and records the result in ConsistencyDisabled, which limits the refresh after each write
        /// to the written parameter.
        /// </summary>
        public bool DisableConsistency()
        {
            bool retValue = false;
            lock (AccessLock)
            {
                if (m_pParamterMangement != IntPtr.Zero)
                {
                    retValue = Wrapper.disable_consistency(m_pParamterMangement);
                }
            }

            // A failed or skipped disable sets ConsistencyDisabled to false, so writes keep
            // refreshing every parameter the library reports as modified.
            ConsistencyDisabled = retValue;
            return retValue;
        }

        public bool EnableConsistency()
        {
            bool retValue = false;
            lock (AccessLock)
            {
                if (m_pParamterMangement != IntPtr.Zero)
                {
                    retValue = Wrapper.enable_consistency(m_pParamterMangement);
                }
            }

            // Cleared even when the enable call fails or no instance is loaded, so writes return
            // to the full refresh whatever the library's state.
            ConsistencyDisabled = false;
            return retValue;
        }
    }
}
