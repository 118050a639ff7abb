/*
 * Holds the settings shared by every exchange format: whether the first row is a header, which
 * line break to write, and an optional culture code. The parameterless constructor sets the
 * defaults. The protected copy constructor, SetFrom and Clone all copy the same three fields, so a
 * new field must be added to each of them. ResolveCulture turns the stored code into a CultureInfo
 * only when it is asked for.
 */
using System;
using System.Globalization;

using WelmeLio.Core.Text.Extensions;

using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Configuration
{
    public class BaseConfiguration : IConfiguration
    {
        private bool _bHasHeader;
        private LineBreak.Format _lineSeperator;
        private string _cultureCode;

        public BaseConfiguration()
        {
            _bHasHeader = true;
            _lineSeperator = LineBreak.Format.Native;
            _cultureCode = null;
        }

        protected BaseConfiguration(BaseConfiguration configCopy)
        {
            _bHasHeader = configCopy._bHasHeader;
            _lineSeperator = configCopy._lineSeperator;
            _cultureCode = configCopy._cultureCode;
        }

        public bool HasHeader
        {
            get { return _bHasHeader; }
            set { _bHasHeader = value; }
        }

        public LineBreak.Format LineSeperator
        {
            get { return _lineSeperator; }
            set { _lineSeperator = value; }
        }

        public string CultureCode
        {
            get => _cultureCode;
            set => _cultureCode = value;
        }

        /// <summary>
        /// A null or empty code yields the current culture. A code that GetCultureInfo rejects also
        /// falls back to the current culture instead of throwing, so callers always get a usable
        /// culture.
        /// </summary>
        public CultureInfo ResolveCulture()
        {
            if (string.IsNullOrEmpty(_cultureCode))
                return CultureInfo.CurrentCulture;

            try
            {
                return CultureInfo.GetCultureInfo(_cultureCode);
            }
            catch (Exception)
            {
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// Copies nothing when the source is not a BaseConfiguration, including null, so this
        /// instance keeps its own values.
        /// </summary>
        public virtual void SetFrom(IConfiguration configuration)
        {
            if (configuration is BaseConfiguration configCopy)
            {
                _bHasHeader = configCopy._bHasHeader;
                _lineSeperator = configCopy._lineSeperator;
                _cultureCode = configCopy._cultureCode;
            }
        }

        public virtual object Clone()
        {
            return new BaseConfiguration(this);
        }
    }
}
