/*
 * Loads the drive's parameter models and keeps one interpreter per configuration, each initialized
 * from the drive identification values. Every model load sets the loading flags, calls the base
 * loader, then runs InitializeMembers and Pretreatments. Interpreter entries live in
 * dicoGpByConfId and are keyed by configuration name. DisableConsistency and EnableConsistency
 * switch consistency on those interpreters, turn range checks on the parameter value attributes
 * off and on, and record the outcome in bConsistencyEnabled. ActivateConfiguration runs between
 * the two calls: it copies one stored value set into the RAM configuration's Value attributes,
 * guarded by bConfigurationChangeInProgress.
 */
namespace ATV320ParametersManager
{
	using ArchitectureLayer;
	using ATV320FunctionsTools;
	using ATV320Interpreter;
	using DD.FM;
	using DD.SysDev.Architecture;
	using KernelInterfaces.Architecture;
	using ParametersManager.Architecture;
	using ParametersManager.Valorizations;
	using ParametersManager.Valorizations.Attributes;
	using ParametersManager.Valorizations.Parameters;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;

	public partial class ATV320ParametersManagerBrick : ParametersManagerBrick
	{
		/// <summary>
		/// Resets each listed parameter (one entry here) to its displayed factory value. The text
		/// is written through ChangeFromDisplayedString, so it goes through the attribute's
		/// display-to-value conversion. A parameter is skipped without error when the device brick,
		/// the parameter, or either attribute is missing.
		/// </summary>
		void ResetParametersManually()
		{
			List<string> ParamIdForReset = new List<string>();
			ParamIdForReset.Add("ADRC");
			// The mnemonic is appended to this prefix to address the parameter, and "|ATB#Value"
			// is appended after that to address its Value attribute.
			String pathname = String.Concat(@"MDL#DeviceParameters|CFG#RAM|PRM#");
			foreach (String ParamId in ParamIdForReset)
			{
				if (ATV320DeviceBrick != null)
				{
					IParameter param = ATV320DeviceBrick.ParametersManager.GetElement(pathname + ParamId) as IParameter;
					if (param != null)
					{
						IExtendedAttribute factoryAtt = param.GetAttribute(_ATTRIBUTE_DISPLAYED_FACTORYVALUE);
						IAttribute sValueAtt = ATV320DeviceBrick.ParametersManager.GetElement(pathname + ParamId + "|ATB#Value") as IAttribute;
						if (factoryAtt != null && sValueAtt != null)
						{
							string value = factoryAtt.AsString();
							sValueAtt.ChangeFromDisplayedString(this, value);
						}
					}
				}
			}
		}
		/// <summary>
		/// Compares the interpreter's current O1CT value with the drive identification value. An
		/// identification attribute that is missing or unparsable reads as 0, so any non-zero
		/// interpreter value then reports the slot as updated.
		/// </summary>
		private bool IsOptionBoardSlotAUpdated()
		{
			bool isUpdated = false;
			var o1ctValue = ActiveGP.ps3Interpreter.GetParameterCurrentValue("O1CT");
			if (o1ctValue != GetIdentificationParameter("Drive_O1CT"))
			{
				isUpdated = true;
			}
			return isUpdated;
		}
        
		/// <summary>
		/// At Basic user level every id in the list is disabled; at any other level the same list
		/// is enabled. Both arrays must stay identical, or switching level would leave some
		/// functions in the wrong state. The null-conditional calls make this a no-op when the
		/// device brick or its function manager is null.
		/// </summary>
		private void EnableDisableMenuFunctions()
		{
			if (this.kernel.UserLevel == UserLevel.Basic)
				ATV320DeviceBrick?.FunctionManager?.DisableFunctions(new string[]{ "Oscilloscope",
			"ATV320MultiConfIdFunction", "PersonalisationServiceId", "CustomizeATV320FactorySettingsService", "ExecuteATV320FactorySettingsService", "RefreshConfiguration",
			"SaveATV320ConfigurationService", "RestoreATV320ConfigurationService","Factory Settings", "ATV320Configuration", "Safety Function", "MultiConfigurtionId", "ATV320Protection",
			"ATV320Autotune", "CreatePasswordService", "ChangePasswordService", "RemovePasswordService", "TransferRightService", "AtvLogicExportFunctionService",
				"AtvLogicImportFunctionService","ScopeImportService", "ScopeExportService", "ScopeSaveConfigurationService", "ScopeOpenConfigurationService", "ScopeAddTraceCommentService", "ScopeCopyTraceImageService",
				"ScopeFFTConfigurationService","View","ScopeSlowService", "ScopeFastService", "ScopeType", "ScopeChannelService", "ScopeTriggerService",
				"ScopeParameterSettingsService", "ScopeCaptureDataService"});
			else
				ATV320DeviceBrick?.FunctionManager?.EnableFunctions(new string[]{ "Oscilloscope",
			"ATV320MultiConfIdFunction", "PersonalisationServiceId", "CustomizeATV320FactorySettingsService", "ExecuteATV320FactorySettingsService", "RefreshConfiguration",
			"SaveATV320ConfigurationService", "RestoreATV320ConfigurationService","Factory Settings", "ATV320Configuration", "Safety Function", "MultiConfigurtionId", "ATV320Protection",
			"ATV320Autotune", "CreatePasswordService", "ChangePasswordService", "RemovePasswordService", "TransferRightService", "AtvLogicExportFunctionService",
				"AtvLogicImportFunctionService","ScopeImportService", "ScopeExportService", "ScopeSaveConfigurationService", "ScopeOpenConfigurationService", "ScopeAddTraceCommentService", "ScopeCopyTraceImageService",
				"ScopeFFTConfigurationService","View","ScopeSlowService", "ScopeFastService", "ScopeType", "ScopeChannelService", "ScopeTriggerService",
				"ScopeParameterSettingsService", "ScopeCaptureDataService"});
		}
		/// <summary>
		/// A Drive_PWT value of 3 shows the Safety tab and enables "Safety Function", and 2 hides
		/// and disables both. Any other value, or text that does not parse as a ushort, leaves the
		/// tab and the function unchanged.
		/// </summary>
		private void ManageVisibilityOfSafetyTab(ParametersManager.Valorizations.Parameters.IParameter driveIdentParam)
		{
			IExtendedAttribute PowerRemovalType = driveIdentParam.GetAttribute("Drive_PWT");
			ushort PowerRemovalTypeValue = 3;  //Set default value to eN4 as  PowerRemovalType parameter is not available for older FWs
			if (ushort.TryParse(PowerRemovalType.AsString(), out PowerRemovalTypeValue))
			{
				if (PowerRemovalTypeValue == 3)
				{
					kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", new object[] { "DEV#Drive", "SafetyTab", true });
					ATV320DeviceBrick.FunctionManager.EnableFunctions(new string[] { "Safety Function" });
				}
				if (PowerRemovalTypeValue == 2)
				{
					kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", new object[] { "DEV#Drive", "SafetyTab", false });
					ATV320DeviceBrick.FunctionManager.DisableFunctions(new string[] { "Safety Function" });
				}
			}
		}
		/// <summary>
		/// Load the parameters disctionnary
		/// </summary>
		/// <param name="modelFilePathsList"></param>
		/// <param name="modelDataBuffersList"></param>
		public override void LoadModelsFromFiles(IList<string> modelFilePathsList, IList<string> modelDataBuffersList)
		{
			// bModelIsLoading is true only while the base loader runs, and is cleared before
			// member initialization.
			this.bModelIsLoading = true;
			base.LoadModelsFromFiles(modelFilePathsList, modelDataBuffersList);

			this.bAConfIsLoading = false;
			// Configuration data counts as loaded only when the buffer list is non-null and holds
			// at least one entry. Pretreatments receives this flag.
			if (modelDataBuffersList != null && modelDataBuffersList.Count != 0) this.bAConfIsLoading = true;
			this.bModelIsLoading = false;

			// Members are initialized before Pretreatments runs, and both run only after the
			// loading flag is cleared.
			InitializeMembers();
			this.Pretreatments(this.bAConfIsLoading);
		}

		public override void LoadModelFromResource(string modelBuffer, string modelDataBuffer)
		{
			this.bModelIsLoading = true;
			this.bAConfIsLoading = false;
			// Any non-null data buffer marks configuration data as loaded; the flag is set before
			// the base call in this overload.
			if (modelDataBuffer != null) this.bAConfIsLoading = true;
			base.LoadModelFromResource(modelBuffer, modelDataBuffer);

			this.bModelIsLoading = false;

			InitializeMembers();
			this.Pretreatments(this.bAConfIsLoading);
		}

		public override void LoadModelFromResource(string moduleId, string modelBufferFilePath, string modelDataBuffer)
		{
			this.bModelIsLoading = true;

			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start();
			this.bAConfIsLoading = false;
			if (modelDataBuffer != null) this.bAConfIsLoading = true;
			base.LoadModelFromResource(moduleId, modelBufferFilePath, modelDataBuffer);
			this.bModelIsLoading = false;


			// Same post-load order as the other overloads: initialize members, then run
			// pretreatments with the data flag.
			InitializeMembers();
			this.Pretreatments(this.bAConfIsLoading);
			stopWatch.Stop();
		}
		/// <summary>
		/// For the device model id only, the modified-for-save property of every parameter in each
		/// listed configuration is reset before the base class serializes. A configuration name
		/// that is not found is skipped. Other model ids go straight to the base class.
		/// </summary>
		public override string SaveModelDatas(string modelId)
		{
			if (modelId == _DEVICEPM_MODEL_ID)
			{
				foreach (var configurationName in _DEVICE_CONFIG)
				{
					var configuration = deviceModel.GetConfiguration(configurationName);
					if (configuration != null)
						foreach (var parameter in configuration.GetParameters())
							this.ResetModifiedSaveProperty(parameter);
				}
			}
			return base.SaveModelDatas(modelId);
		}

		/// <summary>
		/// Every output starts at 0, or an empty product name, so an identification attribute that
		/// is absent leaves its default. The result is the AND of each TryParse on attributes that
		/// are present. One unparsable value makes it false, while the remaining values are still
		/// parsed; absent attributes never affect it.
		/// </summary>
		private bool RetrieveExtendedValue(out ushort ncvValue,
			out ushort vcalValue,
			out ushort SPNValue,
			out ushort SFE1Value,
			out ushort SFE2Value,
			out ushort SFE3Value,
			out ushort SFE4Value,
			out ushort PWVUValue,
			out ushort C1CTValue,
			out string ProductNameValue)
		{

			string valueToConvert = null;

			bool success = true;

			ncvValue = 0;
			vcalValue = 0;
			SPNValue = 0;
			SFE1Value = 0;
			SFE2Value = 0;
			SFE3Value = 0;
			SFE4Value = 0;
			PWVUValue = 0;
			C1CTValue = 0;
			ProductNameValue = "";

			try
			{
				// NCV
				var driveNCV = driveIdentParam.GetAttribute("Drive_NCV");
				if (driveNCV != null)
				{
					valueToConvert = driveNCV.AsString();
					// Uses &= rather than a short-circuit so every field is still read. Example:
					// NCV "12" gives 12, VCAL "abc" gives 0 and sets success to false, and SPN
					// onward are still parsed.
					success &= ushort.TryParse(valueToConvert, out ncvValue);
				}

				// VCAL
				var driveVCAL = driveIdentParam.GetAttribute("Drive_VCAL");
				if (driveVCAL != null)
				{
					valueToConvert = driveVCAL.AsString();
					success &= ushort.TryParse(valueToConvert, out vcalValue);
				}
				// SPN
				var driveSPN = driveIdentParam.GetAttribute("Drive_SPN");
				if (driveSPN != null)
				{
					valueToConvert = driveSPN.AsString();
					success &= ushort.TryParse(valueToConvert, out SPNValue);
				}
				// SFE1
				var driveSFE1 = driveIdentParam.GetAttribute("Drive_SFE1");
				if (driveSFE1 != null)
				{
					valueToConvert = driveSFE1.AsString();
					success &= ushort.TryParse(valueToConvert, out SFE1Value);
				}
				// SFE2
				var driveSFE2 = driveIdentParam.GetAttribute("Drive_SFE2");
				if (driveSFE2 != null)
				{
					valueToConvert = driveSFE2.AsString();
					success &= ushort.TryParse(valueToConvert, out SFE2Value);
				}
				// SFE3
				var driveSFE3 = driveIdentParam.GetAttribute("Drive_SFE3");
				if (driveSFE3 != null)
				{
					valueToConvert = driveSFE3.AsString();
					success &= ushort.TryParse(valueToConvert, out SFE3Value);
				}
				// SFE4
				var driveSFE4 = driveIdentParam.GetAttribute("Drive_SFE4");
				if (driveSFE4 != null)
				{
					valueToConvert = driveSFE4.AsString();
					success &= ushort.TryParse(valueToConvert, out SFE4Value);
				}
				// PWVU
				var drivePWVU = driveIdentParam.GetAttribute("Drive_PWVU");
				if (drivePWVU != null)
				{
					valueToConvert = drivePWVU.AsString();
					success &= ushort.TryParse(valueToConvert, out PWVUValue);
				}
				// C1CT
				var driveC1CT = driveIdentParam.GetAttribute("Drive_C1CT");
				if (driveC1CT != null)
				{
					valueToConvert = driveC1CT.AsString();
					success &= ushort.TryParse(valueToConvert, out C1CTValue);
				}
				// ProductName
				var DriveProductName = driveIdentParam.GetAttribute("Drive_ProductName");
				if (DriveProductName != null)
				{
					// The product name is copied as text, with no parsing, so it cannot affect the
					// returned flag.
					ProductNameValue = DriveProductName.AsString();
				}
			}
			catch (Exception ex)
			{
				// Any exception raised while reading attributes is rethrown as a plain Exception
				// that carries only the original message.
				throw new Exception(ex.Message);
			}
			return success;
		}
		/// <summary>
		/// Instanciate the interpreter for the configuration
		/// </summary>
		/// <param name="gpConfigName"></param>
		private void InstanciateConfigurationGp(string gpConfigName, List<string> monitoredParameters)
		{
			if (!dicoGpByConfId.ContainsKey(gpConfigName))
			{
				if (!gpConfigName.Equals(_GP_CONF_COMMON))
				{
					struct_GP structGp = new struct_GP();

					structGp.ps3Interpreter = this.InstantiatePs3Interpreter();
					structGp.ps3Interpreter.SetMonitoredParameters(monitoredParameters);

					ushort ncvValue, vcalValue, SPNValue, SFE1Value,
					SFE2Value, SFE3Value, SFE4Value, PWVUValue, C1CTValue, PN0Value, PN1Value,
					PN2Value, O1CTValue, O1CGValue, CTVUValue, EBHTValue, PRTValue;


					string IDProductName;

					// Values that fail to parse reach InitializePam as 0, the same as missing
					// ones.
					RetrieveExtendedValue(out ncvValue, out vcalValue, out SPNValue, out SFE1Value,
					out SFE2Value, out SFE3Value, out SFE4Value, out PWVUValue,
					out C1CTValue, out IDProductName);

					// These values come from GetIdentificationParameter, which yields 0 for a
					// missing or unparsable attribute.
					PN0Value = GetIdentificationParameter("Drive_PN0");
					PN1Value = GetIdentificationParameter("Drive_PN1");
					PN2Value = GetIdentificationParameter("Drive_PN2");
					O1CTValue = GetIdentificationParameter("Drive_O1CT");
					O1CGValue = GetIdentificationParameter("Drive_O1CG");
					CTVUValue = GetIdentificationParameter("Drive_CTVU");
					EBHTValue = GetIdentificationParameter("Drive_EBHT");
					PRTValue = GetIdentificationParameter("Drive_PRT");


					bool Initializestatus = structGp.ps3Interpreter.InitializePam(this.ps3PamDllPath, ncvValue, vcalValue, SPNValue,
					SFE1Value, SFE2Value, SFE3Value, SFE4Value, PWVUValue,
					C1CTValue, IDProductName, PN0Value, PN1Value,
					PN2Value, O1CTValue, O1CGValue, CTVUValue, PRTValue);

					if (Initializestatus)
					{
						// Both lookup dictionaries start empty for a new entry. Consistency
						// switching walks dicoParamByMnemo, so parameters appear there only once
						// it is filled.
						structGp.dicoParamMnemoByAttValue = new Dictionary<ParametersManager.Valorizations.Attributes.IAttribute, string>();
						structGp.dicoParamByMnemo = new Dictionary<string, ParametersManager.Valorizations.Parameters.IParameter>();
						this.dicoGpByConfId.Add(gpConfigName, structGp);

					}
					else
					{
						// Without a device brick, a failed initialization adds no entry and throws
						// nothing, so a later lookup of this configuration name finds no
						// interpreter.
						if (ATV320DeviceBrick != null)
						{
							ATV320DeviceBrick.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.Error, MsgStyle.OK, MsgBt.OK, "Invalid File"), new System.Collections.Generic.List<string> { "Not a valid Library file, Application will close in unexpected manner" });
							throw new System.Security.SecurityException("Invalid Library");
						}
					}
				}
			}
		}


		/* This method will take the Identification paramateres such as
		* Drive_VCAL, Drive_NCV, Drive_O1CT from Drive Ram configuration
		*/

		private ushort GetIdentificationParameter(string code)
		{
			// Returns 0 when the attribute is absent or its text is not a valid ushort. For
			// example, "70000" exceeds 65535, TryParse fails, and the result is 0.
			ushort value = 0;

			var driveCode = driveIdentParam.GetAttribute(code);
			if (driveCode != null)
				ushort.TryParse(driveCode.AsString(), out value);

			return value;
		}
		/// <summary>
		/// This method copies the drive identification parameters
		/// into the Value attributes of the configuration
		/// </summary>
		/// <param name="configuration"></param>
		private void PretreatConfigurationIdentification(ParametersManager.Valorizations.Configurations.IConfiguration configuration)
		{

			// Each call overwrites that parameter's Value attribute in the given configuration
			// with the current drive identification value. O1CT's call also checks for a slot
			// change against the active interpreter.
			UpdateIdentificationParameter(configuration, "NCV");
			UpdateIdentificationParameter(configuration, "VCAL");
			UpdateIdentificationParameter(configuration, "O1CT");
			UpdateIdentificationParameter(configuration, "O1CG");
			UpdateIdentificationParameter(configuration, "CTVU");
			UpdateIdentificationParameter(configuration, "C1CT");
			UpdateIdentificationParameter(configuration, "PWVU");
			UpdateIdentificationParameter(configuration, "SPN");
			UpdateIdentificationParameter(configuration, "SFE1");
			UpdateIdentificationParameter(configuration, "SFE2");
			UpdateIdentificationParameter(configuration, "SFE3");
			UpdateIdentificationParameter(configuration, "SFE4");
			UpdateIdentificationParameter(configuration, "PWT");
			UpdateIdentificationParameter(configuration, "PRT");
			UpdateIdentificationParameter(configuration, "EBHT");

		}

		/// <summary>
		/// Does nothing for a null configuration. For O1CT and O2CT it first compares the active
		/// interpreter's current value with the drive identification value and sets obSlotChanged
		/// on a mismatch. The Value attribute is then written with the identification value, which
		/// is 0 when the attribute is missing or unparsable.
		/// </summary>
		private void UpdateIdentificationParameter(ParametersManager.Valorizations.Configurations.IConfiguration configuration, string ParamId)
		{
			if (configuration != null)
			{
				ParametersManager.Valorizations.Attributes.IAttribute att = configuration.GetParameter(ParamId).GetAttribute(_ATTRIBUTE_VALUE);

				if (ParamId == "O1CT" || ParamId == "O2CT")
				{
					var currentValue = ActiveGP.ps3Interpreter.GetParameterCurrentValue(ParamId);

					if (currentValue != GetIdentificationParameter("Drive_" + ParamId))
					{
						this.obSlotChanged = true;
					}
				}
				if (att != null)
					att.ChangeFrom(this, GetIdentificationParameter("Drive_" + ParamId));
			}
		}

		/// <summary>
		/// This method instantiate a GP for the specified configuration
		/// </summary>
		/// <param name="configuration"></param>
		private void InstanciateConfigurationGp(ParametersManager.Valorizations.Configurations.IConfiguration configuration, List<string> monitoredParameters)
		{
			// The attribute text must equal bool.TrueString under ordinal, case-sensitive
			// comparison, so "True" creates an interpreter but "true" does not. The interpreter
			// name comes from GetGpNameForConfig.
			var attNeedOfGPInstance = configuration.GetAttribute(_ATTRIBUTE_CONFNEEDGPINSTANCE);
			if (attNeedOfGPInstance != null && attNeedOfGPInstance.AsString() == bool.TrueString)
			{
				string gpId = GetGpNameForConfig(configuration.Id);
				this.InstanciateConfigurationGp(gpId, monitoredParameters);
			}
		}


		/// <summary>
		/// Disables the consistency on all library.
		/// </summary>
		/// <returns>True if all interpreters disabled ok.</returns>
		public bool DisableConsistency()
		{
			// Each interpreter is disabled under LockAccess, unless it is already disabled. Then
			// the range checks on the Value, Value0, Value1 and Value2 attributes of every mapped
			// parameter are turned off, outside the lock. bConsistencyEnabled ends up true only if
			// some interpreter failed to disable. With no interpreters the method returns true and
			// leaves the flag false.
			bool success = true;

			foreach (struct_GP gpStruct in dicoGpByConfId.Values)
				{
					lock(LockAccess)
				{
						if(!gpStruct.ps3Interpreter.ConsistencyDisabled)
						{
							success &= gpStruct.ps3Interpreter.DisableConsistency();
						}
					}

					foreach (var kvp in gpStruct.dicoParamByMnemo)
					{
						var parameter = kvp.Value;
						var attribute = parameter.GetAttribute(_ATTRIBUTE_VALUE) as ParametersManager.Valorizations.Attributes.IAttribute;
						var attribute0 = parameter.GetAttribute(_ATTRIBUTE_VALUE0) as ParametersManager.Valorizations.Attributes.IAttribute;
						var attribute1 = parameter.GetAttribute(_ATTRIBUTE_VALUE1) as ParametersManager.Valorizations.Attributes.IAttribute;
						var attribute2 = parameter.GetAttribute(_ATTRIBUTE_VALUE2) as ParametersManager.Valorizations.Attributes.IAttribute;

						// Mixed attributes also get RangeCheckRequired cleared, but only when they
						// derive from Attribute; otherwise the cast yields null and this step is
						// skipped.
						if (attribute is ParametersManager.Valorizations.Attributes.Mixed.AbstractMixedAttribute)
						{
							var attrib = attribute as ParametersManager.Valorizations.Attributes.Attribute;
							if (attrib != null)
								attrib.RangeCheckRequired = false;
						}
						// Each attribute's Range may be absent; only attributes that have one get
						// their check flag changed.
						if (attribute != null && attribute.Range != null)
							attribute.Range.CheckRangeEnabled = false;

						if (attribute0 != null && attribute0.Range != null)
							attribute0.Range.CheckRangeEnabled = false;

						if (attribute1 != null && attribute1.Range != null)
							attribute1.Range.CheckRangeEnabled = false;

						if (attribute2 != null && attribute2.Range != null)
							attribute2.Range.CheckRangeEnabled = false;

					}
			}

			bConsistencyEnabled = (!success);

			return success;
		}
		public bool EnableConsistency()
		{
			// Uses &= across interpreters. Once one of them fails, the result is false, but each
			// interpreter that is re-enabled still gets its refresh. For example, if the first
			// interpreter fails and the second succeeds, the result is false and the second one's
			// values are pushed.
			bool success = true;
			bConsistencyEnabled = true;
			// Interpreters whose consistency is not disabled are skipped and do not affect the
			// result.
			foreach (struct_GP gpStruct in dicoGpByConfId.Values)
			{
				if (gpStruct.ps3Interpreter.ConsistencyDisabled)
				{
					lock (LockAccess)
					{
						bool enabled = gpStruct.ps3Interpreter.EnableConsistency();
						success &= enabled;

						if (enabled)
						{
							var interpreter = gpStruct.ps3Interpreter;
							// The modified-parameter list is read right after re-enabling, and its
							// properties are updated. The list is pushed through UpdateParameters
							// only after the range checks are back on.
							var lstPM = interpreter.GetParametersThatHaveBeenModified();
							interpreter.UpdateModifiedParameterProperties(lstPM);

							foreach (var kvp in gpStruct.dicoParamByMnemo)
							{
								// Monitored parameters are skipped here, so their range checks
								// stay off after consistency is enabled again.
								if (!monitoredParameters.Contains(kvp.Key))
								{
									var parameter = kvp.Value;
									var attribute = parameter.GetAttribute(_ATTRIBUTE_VALUE) as ParametersManager.Valorizations.Attributes.IAttribute;
									var attribute0 = parameter.GetAttribute(_ATTRIBUTE_VALUE0) as ParametersManager.Valorizations.Attributes.IAttribute;
									var attribute1 = parameter.GetAttribute(_ATTRIBUTE_VALUE1) as ParametersManager.Valorizations.Attributes.IAttribute;
									var attribute2 = parameter.GetAttribute(_ATTRIBUTE_VALUE2) as ParametersManager.Valorizations.Attributes.IAttribute;

									if (attribute is ParametersManager.Valorizations.Attributes.Mixed.AbstractMixedAttribute)
									{
										var attrib = attribute as ParametersManager.Valorizations.Attributes.Attribute;
										if (attrib != null)
											attrib.RangeCheckRequired = true;
									}
									if (attribute != null && attribute.Range != null)
										attribute.Range.CheckRangeEnabled = true;

									if (attribute0 != null && attribute0.Range != null)
										attribute0.Range.CheckRangeEnabled = true;

									if (attribute1 != null && attribute1.Range != null)
										attribute1.Range.CheckRangeEnabled = true;

									if (attribute2 != null && attribute2.Range != null)
										attribute2.Range.CheckRangeEnabled = true;
								}
							}

							// This runs inside the lock, once for each interpreter that was
							// re-enabled successfully.
							UpdateParameters(this, lstPM, gpStruct);
						}
					}
				}
			}
			// Overwrites the early true with the combined result. When no interpreter was
			// disabled, success stays true.
			bConsistencyEnabled = success;
			// The initialisation flag is cleared after every enable call, whether or not it
			// succeeded.
			if(this.bParameterInitialisationInProgress)
			{
				this.bParameterInitialisationInProgress = false;
			}
			return bConsistencyEnabled;
		}

		/// <summary>
		///  ATV320#DEV#Drive#DeviceModule.CD.ParameterModel#CFG#Common#PRM#FTHT
		/// </summary>
		/// <param name="activeConfiguration"></param>
		public void ActivateConfiguration(eMultiConfId activeConfiguration)
		{
			// The request is ignored while a configuration change, parameter initialisation or
			// upload is running. bConfigurationChangeInProgress is set before consistency is
			// disabled, so a nested call returns without acting.
			if (!this.bConfigurationChangeInProgress && !bParameterInitialisationInProgress && !uploadInProgress)
			{
				// The operation label and rolling indicator are set here and cleared at the end of
				// the method.
				if (currentOperationLabelAttribute != null)
					currentOperationLabelAttribute.ChangeFrom(this, ATV320ParametersManager.Properties.Resources.ConfChangeInProgress);
				if (rollingAttrib != null)
					rollingAttrib.ChangeFrom(this, true);
				SystemDeviceBrick sysDevice = (SystemDeviceBrick)systemDevice;
				IAttribute state = sysDevice.extraDataParametersManager.GetAttribute(@"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode");
				var previousEditingMode = state.AsObject();
				string UCPath = currentUCAttribute.AsString();
				bool operatorModeEnabled = false;
				// Editing mode is forced off only when the use case is not one of the three
				// connect/load paths and continue-in-locked-mode is set to false. The old value is
				// kept in previousEditingMode so it can be restored afterwards.
				if (!UCPath.EndsWith(CONNECT_FROM_OFFLINE_PROJECT) && !UCPath.EndsWith(CONNECT_FROM_HOME_PAGE) && !UCPath.EndsWith(LOAD_FROM_DEVICE) && continueInLockedModeAttribute != null && !continueInLockedModeAttribute.AsBoolean())
				{
						state.ChangeFrom(this, false);
						operatorModeEnabled = true;
				}

				this.bConfigurationChangeInProgress = true;

				this.DisableConsistency();
				// Value0 is the default target when the enum value is none of Conf0, Conf1 or
				// Conf2.
				var targetConfigurationValueName = _ATTRIBUTE_VALUE0;

				switch (activeConfiguration)
				{
					case eMultiConfId.Conf0:
						targetConfigurationValueName = _ATTRIBUTE_VALUE0;
						break;
					case eMultiConfId.Conf1:
						targetConfigurationValueName = _ATTRIBUTE_VALUE1;
						break;
					case eMultiConfId.Conf2:
						targetConfigurationValueName = _ATTRIBUTE_VALUE2;
						break;
				}

				// Counts as synchronized only when the synchronization attribute's text equals
				// SynchronizedYes exactly.
				bool isSynchronizedWithDrive = ((synchronizationAtt != null) && (string.Equals(synchronizationAtt.AsString(), SynchronizedYes)));

				// The post-upload parameters are appended to the update list, so the multi-motor
				// read covers both groups in one call.
				IList<ParametersManager.Valorizations.Parameters.IParameter> updateList = deviceModel?.GetGroup("ParameterValuesToUpdateFromDrive")?.GetParameters();
				IList<ParametersManager.Valorizations.Parameters.IParameter> postUploadParameters = deviceModel?.GetGroup("PostUploadParametersGroup")?.GetParameters();
				((List<ParametersManager.Valorizations.Parameters.IParameter>)updateList)?.AddRange(postUploadParameters);

				// Parameters are read from the drive only in MULTIMOTOR mode, with the drive
				// synchronized, and when the read service exists.
				if (confModeAttribute != null && confModeAttribute.AsString().Equals("MULTIMOTOR") && isSynchronizedWithDrive && sysDevice.SynchronousServiceExists("ReadMultiMotorParameterService"))
				{
					sysDevice.ExecuteSynchronousDeviceService("ReadMultiMotorParameterService", updateList?.ToArray());
				}

				// Copies each RAM parameter's target value attribute into its Value attribute.
				// Attributes whose path contains any of the four listed substrings are left alone,
				// and the match can fall anywhere in the path. This happens while consistency is
				// off, so the interpreters do not react to each individual write.
				foreach (ParametersManager.Valorizations.Parameters.IParameter param in this.RamConfiguration.GetParameters())
				{
					var att = param.GetAttribute(_ATTRIBUTE_VALUE);
					if (att != null && (!att.Path.Contains("CNFS")) && (!att.Path.Contains("CNF1")) && (!att.Path.Contains("CNF2")) && (!att.Path.Contains("CHM")))
					{
						var targetAtt = param.GetAttribute(targetConfigurationValueName);
						if (targetAtt != null)
						{
							att.ChangeFrom(this, targetAtt.AsObject());
						}
					}
				}


				// Re-enabling pushes the parameters the interpreters marked as modified, then
				// range checks return for unmonitored parameters.
				this.EnableConsistency();

				this.bConfigurationChangeInProgress = false;
				// The active configuration attribute is written only when its text differs from
				// the CNFS attribute, which avoids a change notification when nothing changed.
				if (activeConfAttribute.AsString() != cnfsAttribute.AsString())
					activeConfAttribute.ChangeFrom(this, cnfsAttribute.AsObject());

				// Editing mode is restored only if it was forced off above, is still false, and
				// locked mode is not being continued. The configuration change warning is shown
				// whenever editing mode was forced off.
				if (operatorModeEnabled)
				{
					if (!(state.AsBoolean()) && !isItContinueInLockedMode)
					{
						state.ChangeFrom(this, previousEditingMode);
					}

					DisplayConfigurationChangeWarning();
				}

				// Clears the progress label and rolling indicator set at the start.
				if (currentOperationLabelAttribute != null)
					currentOperationLabelAttribute.ChangeFrom(this, string.Empty);
				if (rollingAttrib != null)
					rollingAttrib.ChangeFrom(this, false);
			}
		}
	}
}
