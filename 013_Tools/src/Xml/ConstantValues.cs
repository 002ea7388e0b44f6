using System;

namespace Tools.Xml
{
    /// <summary>
    /// Shared named constants for indexes, counts, string and hex handling, file search patterns
    /// and keyboard message codes.
    /// </summary>
    public static class ConstantValues
    {
        #region Manipulation de listes
        // Valeurs utiles pour les list (a utiliser pour la readabilité des codes).
        /// <summary>
        /// Index du premier élément dans une Liste.
        /// </summary>
        public const int _ListFirstIndex = 0;
        /// <summary>
        /// Pas de l'incrémentation d'index d'une Liste.
        /// </summary>
        public const int _ListIndexStep = 1;
        /// <summary>
        /// Nombre d'éléments d'une liste vide.
        /// </summary>
        public const int _ListEmptyCount = 0;
        /// <summary>
        /// Valeur invalide d'un index d'élément dans la liste.
        /// </summary>
        public const int _ListInvalidIndex = -1;
        #endregion

        #region Stack
        /// <summary>
        /// La pile est vide lorsqu'elle contient 0 élements.
        /// </summary> 
        public const int _StackEmptyCount = 0;
        #endregion

        #region Array
        /// <summary>
        /// Index du premier élément d'un tableau.
        /// </summary>
        public const int _ArrayFirstIndex = 0;
        /// <summary>
        /// Incément à utiliser lors du traitement successif des élément d'un tableau deux à deux, trois à trois...
        /// </summary>
        public const int _ArrayIndexStep = 1;
        /// <summary>
        /// Taille d'un tableau vide est égale à zéro.
        /// </summary>
        public const int _ArrayEmptyLength = 0;
        #endregion


        #region Strings
        /// <summary>
        /// Index du premier caractère d'une chaine.
        /// </summary>
        public const int _StringStartIndex = 0;
        /// <summary>
        /// Sauter d'un caractère à l'autre dans une chaine.
        /// </summary>
        public const int _StringIndexUnit = 1;
        /// <summary>
        /// Taille d'une chaine vide (egal à zéro).
        /// </summary>
        public const int _StringEmptyLength = 0;
        /// <summary>
        /// Comparaison d'égalité entre deux chaines renvoie zéro.
        /// Les chaines sont donc égales.
        /// </summary>
        public const int _StringCompareEqualityValue = 0;
        #endregion

        #region Integer
        /// <summary>
        /// Zero mais en tant qu'int.
        /// </summary>
        public const int _IntegerZeroValue = 0;
        /// <summary>
        /// Un mais en tant qu'int.
        /// </summary>
        public const int _IntegerOneValue = 1;
        /// <summary>
        /// Deux mais en tant qu'int.
        /// </summary>
        public const int _IntegerTwoValue = 2;
        #endregion

        #region Hexadecimal
        /// <summary>
        /// Taille occupé par un caractère hexadecimal.
        /// </summary>
        public const int _HexadecimalCharSize = 2;
        /// <summary>
        /// Base passed to number conversions to read or write hexadecimal text.
        /// </summary>
        public const int _IntegerHexadecimalBaseValue = 16;
        #endregion

        #region File Extension
        /// <summary>
        /// "*" joined with "." and "dll" gives the pattern "*.dll" for finding assembly files.
        /// </summary>
        public const string _FileNameSearchFullJoker = "*";
        public const string _FileNameExtensionSeparator = ".";
        public const string _FileNameAssemblyExtension = "dll";
        #endregion

        #region Keyboard

        /// <summary>
        /// Windows keyboard message codes, compared with Message.Msg when keystrokes are filtered
        /// in Windows Forms.
        /// </summary>
        public const int  WM_SYSKEYDOWN= 0x104;

        public const int  WM_SYSKEYUP= 0x105;

        public const int  WM_KEYDOWN= 0x100;

        public const int  WM_KEYUP= 0x101;

        #endregion
    }
}
