using System;
using System.IO;
using System.Reflection;
using ArchitectureLayer.Architecture;

namespace Tests.Support
{
    /// <summary>
    /// Starts an ATV320Interpreter behind the checksum: InitializePam refuses the stand-in libraries,
    /// so this runs, by reflection, the private steps InitializePam runs after the check, in its order
    /// (pam_create_instance on the database, LoadDeviceDescription, ReadParametersList,
    /// InitializeParametersProperties, UpdateParametersProperties).
    /// </summary>
    public static class InterpreterBehindChecksum
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>The stand-in parameter table copied beside the assemblies (stubs/native/ATV320Database.txt).</summary>
        public static string DefaultDatabase =>
            Path.Combine(Path.GetDirectoryName(typeof(ATV320Interpreter.Parameter).Assembly.Location), "ATV320Database.txt");

        public static ATV320Interpreter.ATV320Interpreter Start(IKernel kernel, string databasePath = null, string productName = "ATV320")
        {
            var interpreter = new ATV320Interpreter.ATV320Interpreter(kernel);
            Type type = typeof(ATV320Interpreter.ATV320Interpreter);
            Type wrapper = type.Assembly.GetType("ATV320Interpreter.Wrapper", true);
            var pam = (IntPtr)wrapper.GetMethod("pam_create_instance").Invoke(null, new object[] { databasePath ?? DefaultDatabase });
            if (pam == IntPtr.Zero)
                throw new InvalidOperationException("pam_create_instance refused " + (databasePath ?? DefaultDatabase));
            type.GetField("m_pParamterMangement", Private).SetValue(interpreter, pam);

            object[] ident = new object[17];
            for (int i = 0; i < ident.Length; i++) ident[i] = (ushort)0;
            ident[9] = productName;
            if (!(bool)type.GetMethod("LoadDeviceDescription", Private).Invoke(interpreter, ident))
                throw new InvalidOperationException("load_device_description failed");
            type.GetMethod("ReadParametersList", Private).Invoke(interpreter, null);
            type.GetMethod("InitializeParametersProperties", Private).Invoke(interpreter, null);
            type.GetMethod("UpdateParametersProperties", Private).Invoke(interpreter,
                new object[] { true, interpreter.getParametersMnemo() });
            return interpreter;
        }
    }
}
