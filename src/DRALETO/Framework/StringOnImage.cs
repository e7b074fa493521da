/*
 * Holds one piece of text together with the font, brush, alignment and paragraph-break flag that
 * describe how it is drawn. The constructor fills all five fields and each property can change
 * them afterwards. The object keeps only references to the Font and SolidBrush it is given and
 * neither creates nor disposes them, so the caller keeps ownership.
 */
using System;
using System.Drawing;

namespace DRALETO.Framework
{
    public class StringOnImage
    {
        #region member variables
        Alignment _daAlignment;
        Font _daFont;
        SolidBrush _daSolidBrush;
        String _daString;
        bool _paragraphBreak;
        #endregion

        #region constructors
        /// <summary>
        /// Values are stored as passed, with no null checks.
        /// </summary>
        public StringOnImage(String daString, Font daFont, SolidBrush daSolidBrush, Alignment daAlignment, bool paragraphBreak)
        {
            _daString = daString;
            _daFont = daFont;
            _daSolidBrush = daSolidBrush;
            _daAlignment = daAlignment;
            _paragraphBreak = paragraphBreak;
        }
        #endregion

        #region public properties
        public Alignment DaAlignment
        {
            get { return _daAlignment; }
            set
            {
                // In every setter the check only skips assigning an equal value, so the outcome is
                // the same as assigning directly.
                if (_daAlignment != value)
                    _daAlignment = value;
            }
        }
        public Font DaFont
        {
            get { return _daFont; }
            set
            {
                if (_daFont != value)
                    _daFont = value;
            }
        }
        public SolidBrush DaSolidBrush
        {
            get { return _daSolidBrush; }
            set
            {
                if (_daSolidBrush != value)
                    _daSolidBrush = value;
            }
        }
        public String DaString
        {
            get { return _daString; }
            set
            {
                // String inequality compares contents, so an equal but distinct string instance is
                // not stored.
                if (_daString != value)
                    _daString = value;
            }
        }
        public bool ParagraphBreak
        {
            get { return _paragraphBreak; }
            set
            {
                if (_paragraphBreak != value)
                    _paragraphBreak = value;
            }
        }
        #endregion
    }
}
