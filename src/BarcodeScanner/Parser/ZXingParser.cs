using System;
using ZXing;

namespace BarcodeScanner.Parser
{
	/// <summary>
	///     Implements the ZXing.Net parser
	/// </summary>
	public class ZXingParser : IParser
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="BarcodeScanner.Parser.ZXingParser" /> class
		///     with default settings.
		/// </summary>
		public ZXingParser() : this(new ScannerSettings())
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="BarcodeScanner.Parser.ZXingParser" /> class.
		///     given the settings to use.
		/// </summary>
		/// <param name="settings">Settings for configuring the parser</param>
		public ZXingParser(ScannerSettings settings)
		{
			// Settings are copied once; later changes to them do not affect Scanner.
			Scanner = new BarcodeReader();
			Scanner.AutoRotate = settings.ParserAutoRotate;
			Scanner.TryInverted = settings.ParserTryInverted;
			Scanner.Options.TryHarder = settings.ParserTryHarder;
		}

		public BarcodeReader Scanner { get; private set; }

		/// <summary>
		///     Decode the specified colors, width and height.
		/// </summary>
		/// <param name="colors">Raw color information</param>
		/// <param name="width">Width of the color sample</param>
		/// <param name="height">Height of the color sample</param>
		public ParserResult Decode(UnityEngine.Color32[] colors, int width, int height)
		{
			// Empty input returns null, the same as finding no barcode, without calling the
			// decoder.
			if (colors == null || colors.Length == 0 || width == 0 || height == 0)
			{
				return null;
			}

			ParserResult result = null;
			try
			{
				var _result = Scanner.Decode(colors, width, height);
				if (_result != null)
				{
					// The format is reported by its enum name.
					result = new ParserResult(_result.BarcodeFormat.ToString(), _result.Text);
				}
			}
			catch (Exception e)
			{
				Dortario.Utils.Logger.Log.Error(e);
			}

			return result;
		}
	}
}
