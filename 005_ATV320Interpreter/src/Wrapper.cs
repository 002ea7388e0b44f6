/*
 * Declares P/Invoke entry points into the native ATV320Wrapper.dll, which Windows resolves on the
 * first call, so its folder must be on the search path by then. Most calls take one of four
 * handles. The first is an instance handle from pam_create_instance, given back to
 * pam_destroy_instance. The second is a dictionary handle from get_dictionary, from which blocks,
 * families and applicative functions are obtained and then released through their own release
 * calls. The third is a family or applicative-function handle, and the fourth is a separate handle
 * used by the file transfer calls. Parameter queries name a parameter by its mnemonic string,
 * return a bool, and write their results through ref arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace ATV320Interpreter
{
    class Wrapper
    {
        /// <summary>
        /// This holds the same file name that every DllImport attribute below repeats as a literal,
        /// so a rename must change all of them together.
        /// </summary>
        public const string wrapperPath = "ATV320Wrapper.dll";
        /// <summary>
        /// The dllPath string has no MarshalAs, so DllImport's default CharSet.Ansi passes it as
        /// the same narrow string that the LPStr parameters get.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr pam_create_instance(string dllPath);
        [DllImport("ATV320Wrapper.dll")]
        public static extern uint pam_destroy_instance(IntPtr pPam);

        [DllImport("ATV320Wrapper.dll")]
        public static extern bool load_device_description(IntPtr pPam);
        /// <summary>
        /// The IntPtr returned here is the pIDico handle expected by get_version through
        /// get_first_parameter_logical_address's sources; it is handed back through
        /// release_dictionary on the same instance handle.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_dictionary(IntPtr pIPam);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool release_dictionary(IntPtr pIPam, IntPtr pDico);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool back_to_factory_settings(IntPtr pIPam);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool disable_consistency(IntPtr pIPam);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool enable_consistency(IntPtr pIPam);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool release_PM_applicative_function(IntPtr pIPam, IntPtr pAppFct);

        /// <summary>
        /// The bool return and every ref bool argument use default marshaling as a 4-byte Win32
        /// BOOL, so the native side must use that width.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_address(IntPtr pIPam, ref UInt16 out_logical_address, [MarshalAs(UnmanagedType.LPStr)] string in_mnemonic);
        /// <summary>
        /// The native side writes a count into number_of_values and a buffer pointer into
        /// values_buffer; the caller reads the buffer through Marshal and passes the same variable
        /// by ref to release_possible_list_values.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_possible_list_values(IntPtr pIPam, ref int number_of_values, ref IntPtr values_buffer, [MarshalAs(UnmanagedType.LPStr)] string logical_address);
        [DllImport("ATV320Wrapper.dll")]
        public static extern void release_possible_list_values(ref IntPtr values_buffer);
        [DllImport("ATV320Wrapper.dll")]
        public static extern void release_producer_affected_values(ref IntPtr values_buffer);

        [DllImport("ATV320Wrapper.dll")]
        public static extern bool flush_errors(IntPtr pIPam);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool write_value(IntPtr pIPam, UInt16 value_of_parameter, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        /// <summary>
        /// Values cross as raw 16-bit unsigned numbers. A caller that needs a signed value must
        /// reinterpret the bits; for example, casting 65535 to short gives -1. The same holds for
        /// get_range and get_default_value.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool read_value(IntPtr pIPam, ref UInt16 out_value_of_parameter, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_types(IntPtr pIPam, ref Int32 out_parameter_type, ref Int32 out_safety_type, ref Int32 out_storage_type, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_range(IntPtr pIPam, ref UInt16 minimum, ref UInt16 maximum, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_producer_affected_values(IntPtr pIPam, ref int number_of_values, ref IntPtr values_buffer, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_producer_default_values(IntPtr pIPam, ref int number_of_values, ref UInt16 values_buffer, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_default_value(IntPtr pIPam, ref UInt16 default_value, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool is_known_by_a_device(IntPtr pIPam, ref bool out_is_known, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_unit_drivecom(IntPtr pIPam, ref UInt16 out_unit_index, ref Int16 out_unit_multiplier, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        /// <summary>
        /// The function returns void and writes a native string pointer into result, so the caller
        /// sees no failure flag and must check result for IntPtr.Zero itself.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern void get_unit_mnemonic(IntPtr pIPam, [MarshalAs(UnmanagedType.LPStr)] string mnemonic, ref IntPtr result);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_number_of_decimals(IntPtr pIPam, ref int out_number_of_decimals, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool is_signed(IntPtr pIPam, ref bool out_is_signed, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        /// <summary>
        /// The count from this call bounds the index given to get_one_list_mnemonic, which, like
        /// get_unit_mnemonic, returns its text through a ref IntPtr.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_number_of_list_mnemonics(IntPtr pIPam, ref int out_number_of_mnemonics, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern void get_one_list_mnemonic(IntPtr pIPam, int index, [MarshalAs(UnmanagedType.LPStr)] string mnemonic, ref IntPtr result);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_number_of_mixed_mnemonics(IntPtr pIPam, ref int out_number_of_mnemonics, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        /// <summary>
        /// The specific value is written into out_specific_value, and a separate native pointer
        /// comes back as the return value.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_one_mixed_specific_value
            (IntPtr pIPam, ref UInt16 out_specific_value, Int32 index, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_eeprom_gp_zone_mask_value(IntPtr pIPam, ref UInt16 eeprom_gp_zone_value, 
            [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        /// <summary>
        /// These calls return IntPtr rather than string, so the runtime does not try to free the
        /// native buffer with CoTaskMemFree; converting the text and releasing it are left to the
        /// caller.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_all_parameters_mnemos(IntPtr pIPam);
        [DllImport("ATV320Wrapper.dll")]
        public static extern void ReleaseStringMemory(IntPtr pIPam, IntPtr pBuffer);
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_parameters_modified_during_the_last_writing_of_parameter_value(IntPtr pIPam);

        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_unit_id(IntPtr pIPam, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);

        /// <summary>
        /// Nine UInt16 values go by value, and ProductName, with no MarshalAs, goes as an ANSI
        /// string under the default CharSet. The void return gives no success signal.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern void set_NCV_VCAL(IntPtr pIPam, UInt16 ncvValue, UInt16 vcalValue, UInt16 spnValue,
            UInt16 SFE1Value, UInt16 SFE2Value, UInt16 SFE3Value, UInt16 SFE4Value, UInt16 PWVUValue, UInt16 C1CTValue, String ProductName);

        /// <summary>
        /// The file calls take pIUmasMb, a different handle from pIPam. Identifiers go as four
        /// single bytes, and set_file_size caps the size at 65535.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool set_file_identifiers(IntPtr pIUmasMb, Byte type_, Byte sub_type_, Byte version_, Byte sub_version_);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool set_file_size(IntPtr pIUmasMb, UInt16 file_size_);
        [DllImport("ATV320Wrapper.dll")]
        public static extern UInt16 get_file_size(IntPtr pIUmasMb);
        /// <summary>
        /// This returns a raw pointer into native memory, and get_file_size gives the number of
        /// bytes a caller may copy from it.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_file_buffer(IntPtr pIUmasMb);
        /// <summary>
        /// Besides the bool result, each transfer reports an extra flag through its ref bool,
        /// recreated_ or analysed_, which is also marshaled as a 4-byte BOOL.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool upload_file(IntPtr pIUmasMb, ref bool recreated_);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool download_file(IntPtr pIUmasMb, ref bool analysed_);

        /// <summary>
        /// The version and evolution queries take the dictionary handle and return single bytes, so
        /// each value lies between 0 and 255.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern Byte get_version(IntPtr pIDico);
        [DllImport("ATV320Wrapper.dll")]
        public static extern Byte get_evolution_index(IntPtr pIDico);
        [DllImport("ATV320Wrapper.dll")]
        public static extern Byte get_PAM_evolution_index(IntPtr pIDico);
        /// <summary>
        /// A Byte count and a Byte index limit the dictionary to 255 addressable blocks; each
        /// pointer from get_a_block is handed back through release_block on the same dictionary.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern Byte get_number_of_blocks(IntPtr pIDico);
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_a_block(IntPtr pIDico, Byte index);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool release_block(IntPtr pIDico, IntPtr pIDicoBlockToRelease);
        /// <summary>
        /// Applicative functions and families use Int32 counts and indexes. Each handle obtained is
        /// released through release_DIC_applicative_function or release_family respectively.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern Int32 get_number_of_applicative_functions(IntPtr pIDico);
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_DIC_applicative_function(IntPtr pIDico, Int32 index);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool release_DIC_applicative_function(IntPtr pIDico, IntPtr pIAppFctToRelease);
        [DllImport("ATV320Wrapper.dll")]
        public static extern Int32 get_number_of_families(IntPtr pIDico);
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_family(IntPtr pIDico, Int32 index);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool release_family(IntPtr pIDico, IntPtr pIFamilyToRelease);

        /// <summary>
        /// These take a family handle from get_family. Looping from 0 up to
        /// get_FAM_number_of_parameters with get_FAM_parameter_address_by_index lists the family's
        /// parameter addresses, and know_FAM_a_parameter tests a single address.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern UInt16 get_FAM_identifier(IntPtr pIFamily);
        [DllImport("ATV320Wrapper.dll")]
        public static extern Int32 get_FAM_number_of_parameters(IntPtr pIFamily);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_FAM_parameter_address_by_index(IntPtr pIFamily, ref ushort out_parameter_address, Int32 index);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool know_FAM_a_parameter(IntPtr pIFamily, UInt16 parameter_address);

        /// <summary>
        /// This returns a native string pointer rather than a managed string, for the same
        /// ownership reason as get_all_parameters_mnemos.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern IntPtr get_name(IntPtr pIAppFct);
        [DllImport("ATV320Wrapper.dll")]
        public static extern UInt16 get_APF_identifier(IntPtr pIAppFct);
        [DllImport("ATV320Wrapper.dll")]
        public static extern Int32 get_APF_number_of_parameters(IntPtr pIAppFct);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool get_APF_parameter_address_by_index(IntPtr pIAppFct, ref ushort out_parameter_address, Int32 index);
        [DllImport("ATV320Wrapper.dll")]
        public static extern bool know_APF_a_parameter(IntPtr pIAppFct, UInt16 parameter_address);

        /// <summary>
        /// These take a block handle from get_a_block, and get_DB_number_of_parameters returns a
        /// Byte, so one block reports at most 255 parameters.
        /// </summary>
        [DllImport("ATV320Wrapper.dll")]
        public static extern Byte get_DB_evolution_index(IntPtr pIDicoBlock);
        [DllImport("ATV320Wrapper.dll")]
        public static extern Byte get_DB_number_of_parameters(IntPtr pIDicoBlock);
        [DllImport("ATV320Wrapper.dll")]
        public static extern UInt16 get_first_parameter_logical_address(IntPtr pIDicoBlock);
    }
}
