/*
 * Analyses raw scanner head data for a scanner dialog and drives a hardware head diagnostic that
 * uses those analyses. Every helper reads `_IncomingScannerData[stream].RawHeadData[x, y,
 * channel]`, which the diagnostic handler re-reads after each `StartScanning` call. The area
 * helpers return a minimum, maximum, average, bright-paper average or 8-bit histogram over a
 * column and row range. The range checks scan whole streams or channels against bounds and stop at
 * the first miss. `VerifyCalSheet` locates a calibration sheet's top, a dark bar and the bottom in
 * six columns. The button handler saves a deep copy of `MainForm._PhxNormData`, then alternates
 * `SetMode` and `StartScanning` calls with these checks, putting the saved copy back on every exit
 * path.
 */
#region Using directives

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace FentaRen
{
	/// <summary>
	/// Summary description for i700CScannerDlg.
	/// </summary>
	public partial class i700CScannerDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Scans the half-open area [xStart, xEnd) × [yStart, yEnd) of one channel and returns its
		/// smallest raw value; an empty area returns the starting value 65536.
		/// </summary>
		int FindMinInArea ( int iStream, int xStart, int xEnd, int yStart, int yEnd, int iChannel )
		{
			int iMin = 65536;

			for ( int y = yStart; y < yEnd; y++ )
			{
				for ( int x = xStart; x < xEnd ; x++ )
				{
					int iValue = _IncomingScannerData[iStream].RawHeadData[x,y,iChannel];
					if ( iValue < iMin )
					{
						iMin = iValue;
					}
				}
			}
			return iMin;
		}
		/// <summary>
		/// Same half-open area walk as `FindMinInArea`, keeping the largest value; an empty area
		/// returns 0.
		/// </summary>
		int FindMaxInArea ( int iStream, int xStart, int xEnd, int yStart, int yEnd, int iChannel )
		{
			int iMax = 0;

			for ( int y = yStart; y < yEnd; y++ )
			{
				for ( int x = xStart; x < xEnd ; x++ )
				{
					int iValue = _IncomingScannerData[iStream].RawHeadData[x,y,iChannel];
					if ( iValue > iMax )
					{
						iMax = iValue;
					}
				}
			}
			return iMax;
		}
		/// <summary>
		/// Counts the area's values into 256 bins after scaling them to 8 bits, so every scaled
		/// value must be in 0..255 or the increment throws.
		/// </summary>
		int [] BuildHistogram ( int iStream, int xStart, int xEnd, int yStart, int yEnd, int iChannel )
		{
			int [] iHistogram = new int [256];

			for ( int y = 0; y < 256; y++ )
			{
				iHistogram[y] = 0;
			}

			for ( int y = yStart; y < yEnd; y++ )
			{
				for ( int x = xStart; x < xEnd ; x++ )
				{
					int iValue = _IncomingScannerData[iStream].RawHeadData[x,y,iChannel];
					// Drops the extra low bits so only the top 8 significant bits remain; for
					// example with `bitsSig` 16 the shift is 8 and 65535 lands in bin 255.
					if ( _IncomingScannerData[iStream].bitsSig > 8 )
					{
						iValue = iValue >> ( _IncomingScannerData[iStream].bitsSig - 8 );
					}
					iHistogram[iValue]++;
				}
			}
			return iHistogram;
		}
		/// <summary>
		/// Rectangle `Right` and `Bottom` are `Left + Width` and `Top + Height`, so they fit the
		/// exclusive end bounds of the overload below.
		/// </summary>
		int FindAvgInArea ( int iStream, Rectangle Area, int iChannel )
		{
			return ( FindAvgInArea ( iStream, Area.Left, Area.Right, Area.Top, Area.Bottom, iChannel ) );
		}
		/// <summary>
		/// Plain mean over the half-open area, rounded to the nearest integer with `Math.Round`.
		/// </summary>
		int FindAvgInArea ( int iStream, int xStart, int xEnd, int yStart, int yEnd, int iChannel )
		{
			double dCount = 0;
			double dSum = 0;

			for (int x = xStart; x < xEnd ; x++ )
			{
				for ( int y = yStart; y < yEnd; y++ )
				{
					int iValue = _IncomingScannerData[iStream].RawHeadData[x,y,iChannel];
					dSum += iValue;
					dCount++;
				}
			}

			// An empty area returns 0 instead of dividing by zero.
			if ( dCount < 1 ) return 0;

			return (int)Math.Round(dSum/dCount);
		}
		/// <summary>
		/// Rectangle form of the bright-paper average below; the edges map to exclusive ends as in
		/// `FindAvgInArea`.
		/// </summary>
		int FindAvgPaperInArea ( int iStream, Rectangle Area, int iChannel, bool bNoBlackPresent=false )
		{
			return ( FindAvgPaperInArea ( iStream, Area.Left, Area.Right, Area.Top, Area.Bottom, iChannel, bNoBlackPresent ) );
		}
		/// <summary>
		/// Averages only the brighter pixels of an area: one pass finds min and max, a threshold is
		/// set a third of the way down from the max, and a second pass averages the values at or
		/// above it, or returns -1 when the area is unsuitable.
		/// </summary>
		int FindAvgPaperInArea ( int iStream, int xStart, int xEnd, int yStart, int yEnd, int iChannel, bool bNoBlackPresent=false )
		{
			double dCount = 0;
			double dSum = 0;
			// Min starts at the stream's full-scale value and max at 0, so any pixel narrows them.
			int iMin = (int)_IncomingScannerData[iStream].bitsMaxVal;
			int iMax = 0;
			int iThresh;

			for (int x = xStart; x < xEnd ; x++ )
			{
				for ( int y = yStart; y < yEnd; y++ )
				{
					int iValue = _IncomingScannerData[iStream].RawHeadData[x,y,iChannel];
					if ( iValue > iMax ) iMax = iValue;
					if ( iValue < iMin ) iMin = iValue;
				}
			}

			if ( bNoBlackPresent == false )
			{
				// Without the `bNoBlackPresent` flag, the area must span at least 10% of full
				// scale; with `bitsMaxVal` 65535 that is 6553.5 counts, and a flatter area returns
				// -1.
				if ( ((double)iMax - (double)iMin) < (_IncomingScannerData[iStream].bitsMaxVal*0.1) ) 
				{
					return -1;
				}
			}
			else
			{
				// Treating the minimum as 0 puts the threshold at 67% of the maximum, so a blank
				// paper area still yields an average.
				iMin = 0;
			}
			// Example: min 1000 and max 61000 give 61000 - round(60000 × 0.33) = 61000 - 19800 =
			// 41200.
			iThresh = iMax - (int)Math.Round ( (double)(iMax-iMin)*0.33 );

			for (int x = xStart; x < xEnd ; x++ )
			{
				for ( int y = yStart; y < yEnd; y++ )
				{
					int iValue = _IncomingScannerData[iStream].RawHeadData[x,y,iChannel];
					if ( iValue >= iThresh )
					{
						dSum += iValue;
						dCount++;
					}
				}
			}

			// Returns -1 when fewer qualifying pixels were found than a third of the area's row
			// count (yEnd - yStart).
			if ( dCount < ((double)yEnd-yStart)*0.33 ) return -1;

			return (int)Math.Round(dSum/dCount);
		}
		/// <summary>
		/// For every allocated channel and every column, measures the max-min spread over rows
		/// 0..Height-2. It logs and returns false at the first column whose spread exceeds
		/// `iMaxRange`; the diagnostic calls it with 5600 on dark data.
		/// </summary>
		bool RangeCheck ( int iStream, int iMaxRange )
		{
			for ( int iChan = 0; iChan < _IncomingScannerData[iStream].numChansAllocated; iChan++ )
			{
				for ( int x = 0; x < _IncomingScannerData[iStream].Width; x++ )
				{
					// Min and max are reset per column, so the limit applies to each column on its
					// own.
					int iVmin = (int) _IncomingScannerData[iStream].bitsMaxVal;
					int iVmax = 0;

					for ( int y = 0; y < _IncomingScannerData[iStream].Height-1; y++ )
					{
						int iValue = _IncomingScannerData[iStream].RawHeadData[x, y, iChan];

						if ( iValue > iVmax )
						{
							iVmax = iValue;
						}
						if ( iValue < iVmin )
						{
							iVmin = iValue;
						}
					}

					if ( ((iVmax-iVmin) > iMaxRange) )
					{
						_frm.AddItemToStatus ( string.Format ("** RangeCheck failure {0} ({1}) {2}x {3}c - range {4} larger than {5}",
							iStream,
							_IncomingScannerData[iStream].StreamName,
							x,
							iChan,
							iVmax-iVmin,
							iMaxRange ) );
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Splits the width into segments of Width/12 columns and, per channel and segment,
		/// compares the mean of row 0 with the mean of row 20. The check fails when that gap is
		/// larger than the row-20 spread. It logs each passing segment and returns false at the
		/// first failing one; the stream needs at least 12 columns and more than 20 rows.
		/// </summary>
		bool CheckForRegulatorFailure ( int iStream )
		{
			const int iLookAt = 20;

			int iAreaWidth = (int)_IncomingScannerData[iStream].Width/12;

			for ( int iChan = 0; iChan < _IncomingScannerData[iStream].numChansAllocated; iChan++ )
			{
				// The segment count is (Width-1)/iAreaWidth in integer division; for example Width
				// 2592 gives iAreaWidth 216 and 2591/216 = 11 segments.
				for ( int xArea = 0; xArea < ((_IncomingScannerData[iStream].Width-1)/iAreaWidth); xArea++ )
				{
					int iAreaStart = xArea * iAreaWidth;
					// The end is clamped to Width-1 and is exclusive, so the last column is never
					// sampled.
					int iAreaEnd = Math.Min(iAreaStart+iAreaWidth, _IncomingScannerData[iStream].Width-1);

					double dCount = 0;
					double dSum1 = 0;
					double dSum2 = 0;
					double dMax  = 0;
					double dMin  = _IncomingScannerData[iStream].bitsMaxVal;

					for ( int x = iAreaStart; x < iAreaEnd; x++ )
					{
						double iValue1 = _IncomingScannerData[iStream].RawHeadData[x,0,iChan];
						double iValue2 = _IncomingScannerData[iStream].RawHeadData[x,iLookAt,iChan];
						dSum1 += iValue1;
						dSum2 += iValue2;
						if ( iValue2 > dMax )
						{
							dMax = iValue2;
						}
						if ( iValue2 < dMin )
						{
							dMin = iValue2;
						}
						dCount++;
					}

					double iAverage1 =dSum1/dCount;
					double iAverage2 =dSum2/dCount;
					double iDifference = Math.Abs ( iAverage1 - iAverage2 );

					// If the difference is greater than the full range, then the head regulator may be bad.
					if ( iDifference > (dMax-dMin) )
					{
						_frm.AddItemToStatus ( string.Format ("** CheckForRegulatorFailue - Likely regulator failure.  Average value for 1st line is {0} and line {1} is {2} (20% of range is {5}).  Segment pixels {3}-{4}",
							(int)iAverage1, iLookAt, (int)iAverage2, iAreaStart, iAreaEnd-1, (int)(0.2*(dMax-dMin)) ) );
						return false;
					}
					else
					{
						_frm.AddItemToStatus ( string.Format ("CheckForRegulatorFailue - Regulator test passed.  Average value for 1st line is {0} and line {1} is {2} (20% of range is {5}).  Segment pixels {3}-{4}",
							(int)iAverage1, iLookAt, (int)iAverage2, iAreaStart, iAreaEnd-1, (int)(0.2*(dMax-dMin)) ) );
					}
				}
			}

			return true;
		}
		/// <summary>
		/// Checks every channel over columns 0..Width-1 and rows 0..Height-2, inclusive.
		/// `bUseAverageColumnValue` picks between testing each column's average and testing every
		/// pixel.
		/// </summary>
		bool VerifyScanData ( int iStream,  int iTestValLow, int iTestValHigh,  bool bShouldFail=false, bool bQuietMode=false, bool bUseAverageColumnValue=false )
		{
			if ( bUseAverageColumnValue == true )
			{
				return ( VerifyScanDataAverageCol ( iStream, iTestValLow, iTestValHigh, 0, _IncomingScannerData[iStream].Width-1, 0, _IncomingScannerData[iStream].Height-2, bShouldFail, bQuietMode ) );
			}
			else
			{
				return ( VerifyScanData ( iStream, iTestValLow, iTestValHigh, 0, _IncomingScannerData[iStream].Width-1, 0, _IncomingScannerData[iStream].Height-2, bShouldFail, bQuietMode ) );
			}
		}
		/// <summary>
		/// Inclusive bounds on both axes; any pixel in any allocated channel outside [iTestValLow,
		/// iTestValHigh] returns false at once. `bShouldFail` only changes what is logged, never
		/// the return value, so the caller decides whether false means success.
		/// </summary>
		bool VerifyScanData ( int iStream,  int iTestValLow, int iTestValHigh, int XStart, int XEnd, int YStart, int YEnd, bool bShouldFail=false, bool bQuietMode=false )
		{
			for ( int y = YStart; y <= YEnd; y++ )
			{
				for ( int chan= 0; chan < _IncomingScannerData[iStream].numChansAllocated; chan++ )
				{
					for ( int x = XStart; x <= XEnd; x++ )
					{
						int iValue = _IncomingScannerData[iStream].RawHeadData[x, y, chan];
						if ( ( iValue < iTestValLow ) || ( iValue > iTestValHigh ) )
						{
							// A miss is logged only when a pass was expected and quiet mode is
							// off.
							if ( ( bShouldFail == false ) && ( bQuietMode == false ) )
							{
								_frm.AddItemToStatus ( string.Format ("** VerifyScanData OutOfBounds {4} ({5}) {0}x {1}y {2}c - value {3} not between {6} and {7}",
									x,
									y,
									chan,
									iValue,
									iStream, 
									_IncomingScannerData[iStream].StreamName,
									iTestValLow, iTestValHigh ) );
							}
							return false;
						}
					}
				}
			}

			// Reaching here with `bShouldFail` set means no value went out of bounds, which is
			// logged as unexpected.
			if ( ( bShouldFail == true ) && ( bQuietMode == false ) )
			{
				_frm.AddItemToStatus ( string.Format ("** VerifyScanData did not go out of bounds - {0} {1} and {2}",
					_IncomingScannerData[iStream].StreamName, iTestValLow, iTestValHigh ) );
			}
			return true;
		}
		/// <summary>
		/// For each channel and column, averages rows YStart..YEnd inclusive and tests that average
		/// against the bounds. The int cast truncates, unlike the rounding in `FindAvgInArea`; for
		/// example 99.9 becomes 99.
		/// </summary>
		bool VerifyScanDataAverageCol ( int iStream,  int iTestValLow, int iTestValHigh, int XStart, int XEnd, int YStart, int YEnd, bool bShouldFail=false, bool bQuietMode=false )
		{
			for ( int chan= 0; chan < _IncomingScannerData[iStream].numChansAllocated; chan++ )
			{
				for ( int x = XStart; x <= XEnd; x++ )
				{
					double dSum = 0;
					for ( int y = YStart; y <= YEnd; y++ )
					{
						dSum += _IncomingScannerData[iStream].RawHeadData[x,y,chan];
					}
					// The divisor is the inclusive row count; YEnd < YStart would make it zero or
					// negative.
					int iValue = (int)(dSum/(YEnd-YStart+1));
					if ( ( iValue < iTestValLow ) || ( iValue > iTestValHigh ) )
					{
						if ( ( bShouldFail == false ) && ( bQuietMode == false ) )
						{
							_frm.AddItemToStatus ( string.Format ("** VerifyScanDataAverageCol OutOfBounds {3} ({4}) {0}x {1}c - value {2} not between {5} and {6}",
								x,
								chan,
								iValue,
								iStream, 
								_IncomingScannerData[iStream].StreamName,
								iTestValLow, iTestValHigh ) );
						}
						return false;
					}
				}
			}

			if ( ( bShouldFail == true ) && ( bQuietMode == false ) )
			{
				_frm.AddItemToStatus ( string.Format ("** VerifyScanDataAverageCol did not go out of bounds - {0} {1} and {2}",
					_IncomingScannerData[iStream].StreamName, iTestValLow, iTestValHigh ) );
			}
			return true;
		}
		/// <summary>
		/// Tests one channel across the full width. Rows start at 0 and stop before Height-1, or
		/// before `iMaxLines` when that is smaller; for example Height 1000 and `iMaxLines` 500
		/// check rows 0..499.
		/// </summary>
		bool VerifyChannelData ( int iStream, int iTestValLow, int iTestValHigh, int iChan, bool bShouldFail=false, bool bQuietMode=false, int iMaxLines=-1 ) 
		{
			// We don't check the end of page because some of the diag tests leave data there.
			int iMaxLine = ( iMaxLines == -1 ? _IncomingScannerData[iStream].Height-1 : Math.Min ( _IncomingScannerData[iStream].Height-1, iMaxLines ) );
			for ( int y = 0; y < iMaxLine; y++ )
			{
				for ( int x = 0; x < _IncomingScannerData[iStream].Width; x++ )
				{
					int iValue = _IncomingScannerData[iStream].RawHeadData[x, y, iChan];
					if ( ( iValue < iTestValLow ) || ( iValue > iTestValHigh ) )
					{
						if ( ( bShouldFail == false ) && ( bQuietMode == false ) )
						{
							_frm.AddItemToStatus ( string.Format ("** VerifyChannelData OutOfBounds: Value {0} at {1},{2} not between {3} and {4} for {5} {6}",
								iValue,
								x,
								y,
								iTestValLow, iTestValHigh, 
								_IncomingScannerData[iStream].StreamName, 
								_IncomingScannerData[iStream].ChanName ( iChan ) ) );
						}
						return false;
					}
				}
			}

			if ( ( bShouldFail == true ) && ( bQuietMode == false ) )
			{
				_frm.AddItemToStatus ( string.Format ("** VerifyChannelData did not go out of bounds - {0} {1} and {2}",
					_IncomingScannerData[iStream].StreamName, iTestValLow, iTestValHigh ) );
			}
			return true;
		}

		/// <summary>
		/// Checks the calibration sheet in channel 0 of one stream at six fixed column positions,
		/// and reports the top margin in pixels through the ref argument. Each failure after the
		/// height check calls `AddCalError` and returns false.
		/// </summary>
		bool VerifyCalSheet ( ref int TopMarginPixels, bool bDoDarkCheck = true )
		{
			// because 300dpi and 200dpi streams are always paired together, it shouldn't matter
			// which one we use, so we break pattern here and check stream 0 first.
			MainForm.StreamData StreamBitInfo = null;
			MainForm.StreamData StreamBitInfo2 = null;

			// `nCalThresh` is recomputed per column from that column's darkest and brightest
			// samples.
			int nCalThresh = 0;

			// widths
			double [] iStartsInInches = new double [6] { 0.75f, 1.75f, 2.75f, 5.75f, 6.75f, 7.75f };

			// edge bias
			double fAllowableVarianceInInches = 0.0625;

			// `nTop` is overwritten per column, so the value reported at the end comes from the
			// last column examined.
			int nTop = 0;

			// Stays -1 on every early return, including the skip when the Y DPI is unknown.
			TopMarginPixels = -1;

			// Stream 0 is the default; stream 1, then stream 3, take priority when their `HeadNum`
			// is 1.
			StreamBitInfo = _IncomingScannerData[0];
			if ( _IncomingScannerData[1].HeadNum == 1 )
			{
				StreamBitInfo = _IncomingScannerData[1];
			}
			else if ( _IncomingScannerData[3].HeadNum == 1 )
			{
				StreamBitInfo = _IncomingScannerData[3];
			}
			int iRes = StreamBitInfo.ActualYDPI();
			int iXRes = StreamBitInfo.ActualXDPI();

			// An unknown Y DPI skips verification and counts as a pass, leaving `TopMarginPixels`
			// at -1.
			if ( iRes == -1 )
			{
				_frm.AddItemToStatus ("True Y DPI unavailable. Calibration sheet verification will be skipped for this sheet.");
				return true;
			}

			// The stream must hold at least 10.5 inches of rows, for example 3150 rows at 300 dpi;
			// a shorter stream returns false without logging a cal error.
			if ( StreamBitInfo.Height < iRes * 10.5f )
			{
				return false;
			}

			if ( bDoDarkCheck )
			{
				// dark check, 5% of max value
				double dFiveN = StreamBitInfo.bitsMaxVal * 0.05;
				// Row 5 of channel 0 must stay at or below 5% of full scale in every column; with
				// `bitsMaxVal` 65535 that limit is 3276.75.
				for ( int a = 0; a < StreamBitInfo.Width; a++ )
				{
					if ( StreamBitInfo.RawHeadData [a, 5, 0] > dFiveN )
					{
						AddCalError ( string.Format ("Dark check failed for column {0} top head", a));
						return false;
					}
				}
				if ( StreamBitInfo2 != null )
				{
					for ( int a = 0; a < StreamBitInfo.Width; a++ )
					{
						if ( StreamBitInfo.RawHeadData [a, 5, 0] > dFiveN )
						{
							AddCalError ( string.Format ("Dark check failed for column {0} bottom head", a));
							return false;
						}
					}
				}
			}

			// Each listed position is converted to a column, and the column must pass the
			// contrast, top, clear-area, bar, second clear-area and bottom tests in that order.
			for ( int a = 0; a < iStartsInInches.Count(); a++ )
			{
				// Column from inches; for example 300 dpi × 0.75 gives column 225, and 7.75 gives
				// 2325, which must lie inside the stream's width.
				int X = (int)Math.Round ( iXRes * iStartsInInches [a] );
				double dDarkest = (int)StreamBitInfo.bitsMaxVal;
				double dBrightest = 0f;

				// The contrast test and the threshold below rely on the darkest and brightest
				// samples in the column.
				for ( int y = 0; y < StreamBitInfo.Height-1; y++ )
				{
					int V = StreamBitInfo.RawHeadData[X,y,0];
					if ( V > dBrightest )
					{
						dBrightest = V;
					}
					if ( V < dDarkest )
					{
						dDarkest = V;
					}
				}

				// threshold.  If not enough contrast, then we don't have a valid sheet.
				if (((dBrightest-dDarkest) < Math.Max ( (0.1*StreamBitInfo.bitsMaxVal), 50 )))  // min of 50 counts
				{
					AddCalError ( string.Format ("Contrast threshold not met for column {0}", X ) );
					return false;
				}

				// The threshold sits 75% of the way from dark to bright; for example dark 2000 and
				// bright 62000 give 2000 + 45000 = 47000.
				nCalThresh = (int)Math.Round ( dDarkest + ((dBrightest-dDarkest)* 0.75f ) );

				// find the top
				ushort sTest0, sTest1, sTest2;
				nTop = 0;
				// The top is the first row, within the first two inches, where three consecutive
				// rows are brighter than the threshold; requiring three rows keeps a single bright
				// pixel from counting.
				for ( int y = 0; y < iRes*2; y++ )
				{
					sTest0 = StreamBitInfo.RawHeadData[X, y, 0];
					sTest1 = StreamBitInfo.RawHeadData[X, y+1, 0];
					sTest2 = StreamBitInfo.RawHeadData[X, y+2, 0];
					if ( (sTest0 > nCalThresh) &&  (sTest1 > nCalThresh) &&  (sTest2 > nCalThresh) )
					{
						nTop = y;
						break;
					}
				}

				// `nTop` stays 0 when no row qualifies, and that value is read as not found.
				if ( nTop == 0 )
				{
					AddCalError (string.Format ("Could not locate sheet start within 2 inches for column {0}", X ));
					return false;
				}

				// Between 1.25 and 5 inches below the top, pixels darker than the threshold are
				// counted. Up to round(0.0625 × dpi) are allowed, which is 19 at 300 dpi.
				int nBarStartTest1 = (int)Math.Round(iRes * 5.0f)+nTop;
				int nBarStartTest2 = (int)Math.Round(iRes * 1.25f)+nTop;
				int nNotBigBarCrossedCount = 0;

				for ( int y = nBarStartTest2; y < nBarStartTest1; y++ )
				{
					if ( StreamBitInfo.RawHeadData[X,y,0] < nCalThresh ) 
					{
						nNotBigBarCrossedCount++;
					}
				}

				if ( nNotBigBarCrossedCount > (int)Math.Round(fAllowableVarianceInInches * iRes ) )
				{
					AddCalError ( string.Format ("Found dark pixels on sheet top half column {0}", X ) );
					return false;
				}

				// find the bar
				int nBarStart = 0, nBarEnd = 0;
				// While true the loop is still looking for the bar's dark start; after the start
				// is found it looks for three bright rows marking the bar's end.
				bool bHaveStarted = true;

				// The bar is searched for only between 5 and 6 inches below the top.
				int nExpStartTest = (int)Math.Round(iRes * 5.0f)+nTop;
				int nExpEndTest = (int)Math.Round(iRes * 6.0f)+nTop;

				for ( int y = nExpStartTest; y < nExpEndTest; y++ )
				{
					sTest0 = StreamBitInfo.RawHeadData[X, y, 0];
					sTest1 = StreamBitInfo.RawHeadData[X, y+1, 0];
					sTest2 = StreamBitInfo.RawHeadData[X, y+2, 0];
					if ( bHaveStarted == true )
					{
						if ( (sTest0 < nCalThresh) &&  (sTest1 < nCalThresh) &&  (sTest2 < nCalThresh) )
						{
							nBarStart = y;
							bHaveStarted = false;
						}

					}
					else
					{
						if ( (sTest0 > nCalThresh) &&  (sTest1 > nCalThresh) &&  (sTest2 > nCalThresh) )
						{
							nBarEnd = y;
							break;
						}
					}
				}

				// Both edges must be found inside that one-inch window.
				if (( nBarStart == 0 ) || ( nBarEnd == 0 ))
				{
					AddCalError ( string.Format ("Calibration bar not located on sheet for column {0}", X ) );
					return false;
				}

				// From three rows past the bar's end to 8 inches below the top, the same
				// dark-pixel tolerance applies.
				int nTestEnd3 = (int)Math.Round(iRes * 8.0f)+nTop;
				nNotBigBarCrossedCount = 0;

				for ( int y = nBarEnd+3; y < nTestEnd3; y++ )
				{
					if ( StreamBitInfo.RawHeadData[X,y,0] < nCalThresh ) 
					{
						nNotBigBarCrossedCount++;
					}
				}

				if ( nNotBigBarCrossedCount > (int)Math.Round(fAllowableVarianceInInches * iRes ))
				{
					AddCalError ( string.Format ("Found too many non-paper pixels on sheet top half column {0}", X ) );
					return false;
				}

				// find the bottom
				int nBot = StreamBitInfo.Height-1;
				// Walks up from the last row toward 10 inches below the top; the bottom is the
				// first row that has two rows above it, all three brighter than the threshold. If
				// none is found `nBot` keeps Height-1.
				for ( int y = StreamBitInfo.Height-1; y > iRes*10+nTop; y-- )
				{
					sTest0 = StreamBitInfo.RawHeadData[X, y, 0];
					sTest1 = StreamBitInfo.RawHeadData[X, y-1, 0];
					sTest2 = StreamBitInfo.RawHeadData[X, y-2, 0];
					if ( (sTest0 > nCalThresh) &&  (sTest1 > nCalThresh) &&  (sTest2 > nCalThresh) )
					{
						nBot = y;
						break;
					}
				}

				// This limit is 10 inches from row 0, not from the found top.
				if ( nBot < 10*iRes )
				{
					AddCalError ( string.Format ("Bottom of sheet not located within 10 inches of top at column {0}", X ) );
					return false;
				}
			}

			TopMarginPixels = nTop;
			return true;
		}

		/// <summary>
		/// Runs the head diagnostic at two resolutions: dark scans for stuck pixels, a Vref search,
		/// a noise check and per-tap offsets, then a lit page scan for saturation and per-tap and
		/// per-column statistics. Every early return and the normal end put back the saved
		/// `_PhxNormData`, and the end also restores the mode chosen in the form's controls.
		/// </summary>
		private void cmdHeadDiags_Click(object sender, System.EventArgs e)
		{
			int iHdStart = 0, iHdEnd = 0;
			// Both bounds are inclusive, so page 0 and page 1 are each run once; with `iHdStart`
			// and `iHdEnd` both 0, only head 0 is tested.
			int iPgStart = 0, iPgEnd = 1;
			const int PAPER_SAMPLES_FOR_SPOT_CHECK = 50;
			// Maps head index to stream index; head 0 reads stream 0 and head 1 reads stream 1.
			int [] iStreamMap = new int [2];
			iStreamMap [0] = 0;
			iStreamMap [1] = 1;

			// The deep copy is what gets restored; `Reset` then clears the live data that the
			// diagnostic edits.
			MainForm.PhxNormalizationData SaveData = new MainForm.PhxNormalizationData ();
			SaveData = MainForm._PhxNormData.DeepCopy ();
			MainForm._PhxNormData.Reset ();

			_frm.AddItemToStatus ( string.Format ("***** Starting hardware diagnostic process *****"));

			// Failing this command aborts before any settings are changed beyond the reset.
			if ( SendCommand ( "M","","","", "", "", "", 2000, 3 ) == false )
			{
				_frm.AddItemToStatus ( "Scanner is not responding to the set normal operation mode command.");
				MainForm._PhxNormData = SaveData;
				return;
			}

			for ( int iPage = iPgStart; iPage <= iPgEnd; iPage++ )
			{
				// Resolution setting 2 for page 0 and 3 for page 1; the status text labels these
				// 300 and 600 DPI, and the tap width is chosen to match.
				int iRes = ( iPage == 0 ? 2 : 3 );
				int iTapWidth = ( iPage == 0 ? TapPixels300DPI : TapPixels600DPI );
				// `iMode` indexes every per-mode array below, so it must be computed before they
				// are written.
				int iMode=MainForm._PhxNormData.MapModeSettingsToModeNumber ( 1, 1, iRes );

				_frm.AddItemToStatus ( string.Format ("{0}DPI head testing phase...", ( iPage == 0 ? "300" : "600" )));

				for ( int iH = iHdStart; iH <= iHdEnd; iH++ )
				{
					// These values only used for a dark scan so leds must be off.
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,0] = 0;	//LED1
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,1] = 0;	//LED2
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,2] = 0;	//LED3
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,3] = 0;	//LED4
					MainForm._PhxNormData.iHeadVref[iMode,iH] = 20; // gets changed during {} loop.
					// zero base values.
					for ( int iTap = 0; iTap < 6; iTap ++ )
					{
						MainForm._PhxNormData.iHeadOffset [iMode,iH,iTap]  = 107; // off  (0=offbit, 53 to 127=negative, 129 to 255=positive)	// zeroed anyway
						MainForm._PhxNormData.iHeadGain[iMode,iH,iTap] = 4; // unity	// zeroed anyway
					}
				}

				// The zeroed LED powers and base offsets are in place before this mode set.
				if ( SetMode ( 1, 1, iRes, true, false, false, false ) == false )
				{
					_frm.AddItemToStatus ( "Could not set normal operation mode.");
					MainForm._PhxNormData = SaveData;
					return;
				}

				// dark scan
				_bDoStaticScan = true;
				_iNumStaticLines = 1000;
				_bReceiveSingle = true;
				_bSaveStreams = true;
				_bQuietMode = true;
				if ( StartScanning ( true ) == false )
				{
					_frm.AddItemToStatus ( "** Dark Scan Failure, diagnostic stopping." );
					MainForm._PhxNormData = SaveData;
					return;
				}

				// Any area that passed white card calibration should have data for all taps == 0.  Any taps that have data > 0 indicate PIXEL STUCK ON FAILURE.
				for ( int iH = iHdStart; iH <= iHdEnd; iH++ )
				{
					_frm.AddItemToStatus ( string.Format ("Analyzing head {0} data for stuck pixels...", iH ));
					// Bounds 0..0 mean any nonzero pixel in any channel of the dark scan fails the
					// head.
					if ( VerifyScanData ( iStreamMap[iH], 0, 0, false, false /*bQuietMode*/, false ) == false )
					{
						_frm.AddItemToStatus ( string.Format ("** Dark scan data > 0, HEAD {0} PIXEL STUCK ON FAILURE...", iH ));
						MainForm._PhxNormData = SaveData;
						return;
					}
				}

				// Go through test until we reach a vRef value where no data > 0
				for ( int iH = iHdStart; iH <= iHdEnd; iH++ )
				{
					_frm.AddItemToStatus(string.Format("Starting Vref diagnostic process for head {0}, multiple passes...",
						iH));

					for (int iTapD = 0; iTapD < 6; iTapD++)
					{
						// All six tap offsets are set to 128 before the Vref search.
						MainForm._PhxNormData.iHeadOffset[iMode, iH, iTapD] = 128;
					}

					int iPassedVref = -1;
					// normal vREF set
					for ( int iVRefTest = 19; iVRefTest >= 17 && iPassedVref == -1; iVRefTest-- )
					{
						MainForm._PhxNormData.iHeadVref [iMode, iH] = iVRefTest;

						if ( SetMode ( 1, 1,iRes,true,false,false,true ) == false ) 
						{
							_frm.AddItemToStatus ( "The scanner failed to properly respond to the mode select command." );
							MainForm._PhxNormData = SaveData;
							return;
						}
						_frm.AddItemToStatus ( string.Format ("Running static dark scan for Vref {0}...",iVRefTest) );
						_bDoStaticScan = true;
						_iNumStaticLines = 1000;
						_bReceiveSingle = true;
						_bSaveStreams = true;
						_bQuietMode = true;
							
						if ( StartScanning ( true ) == false )
						{
							_frm.AddItemToStatus ( "** Dark Scan Failure, diagnostic stopping." );
							MainForm._PhxNormData = SaveData;
							return;
						}
						_frm.AddItemToStatus ( "Analyzing scan data..." );
						if ( VerifyScanData ( iStreamMap[iH], 1, 65534, false, true, false ) == true )
						{
							_frm.AddItemToStatus ( string.Format ("** Proper vRef value found at {0}", iVRefTest ));
							iPassedVref = iVRefTest;
							MainForm._PhxNormData.iHeadVref [iMode, iH] = iVRefTest;
						}
					}

					if ( iPassedVref == -1 )
					{
						_frm.AddItemToStatus ( string.Format ( "** Proper vRef value not found.  Head failure" ) );
						MainForm._PhxNormData = SaveData;
						return;
					}

					// Runs on the dark scan from the last Vref tried, which is the one that
					// passed.
					if ( RangeCheck ( iStreamMap[iH], 5600 ) == false )
					{
						_frm.AddItemToStatus ( string.Format ( "** Excessive noise found (> 5600 of 65535 units during dark scan).  Head failure" ) );
						MainForm._PhxNormData = SaveData;
						return;
					}

					_frm.AddItemToStatus ( "Analyzing dark scan data for per-tap offset values..." );
					
					// Each tap covers columns [iTapWidth × tap, iTapWidth × (tap+1)) over rows
					// 0..99 of channel 0.
					for ( int iTap = 0; iTap < 6; iTap++ )
					{
						int iXStart = iTapWidth*iTap;
						int iXEnd = iXStart + iTapWidth;
						int iMinVal = FindMinInArea ( iStreamMap[iH], iXStart, iXEnd, 0, 100, 0);
						// Example: min 6553 gives 6553/65535 ≈ 0.1, then × 1.2 / 1.8 × 1000 ≈
						// 66.7.
						double dSetGain = (((((double)iMinVal/65535)*1.2)/1.8)*1000);
						// Continuing the example: 66.7 × 127.5 / 250 ≈ 34.0, and 127.5 - 34.0 - 1
						// + 0.5 = 93 after truncation.
						int iBitVal = (int)(((-dSetGain*127.5)/250)+127.5 - 1 + 0.5f);
						_frm.AddItemToStatus ( string.Format ("Head {4} Tap {0} min was {1}. GAiVO = {2}, setting offset to {3}.", iTap, iMinVal, dSetGain, iBitVal, iH ));
						// Don't destroy nand..too many programming events
						if ( SendCommand ( "H","3",iH.ToString(),iTap.ToString(),iBitVal.ToString(), "", "", 2000, 3 ) == false )
						{
							_frm.AddItemToStatus ( "Bed not responding to offset programming." );
							MainForm._PhxNormData = SaveData;
							return;
						}
						// The offset sent to the bed is also stored in the normalization data.
						MainForm._PhxNormData.iHeadOffset [iMode,iH,iTap] = iBitVal;		// Sets the emulation to the right value

						// The maximum is only logged; it doesn't change any setting.
						int iMaxVal = FindMaxInArea ( iStreamMap[iH], iXStart, iXEnd, 0, 100, 0);
						dSetGain = (((((double)iMaxVal/65535)*1.2)/1.8)*1000);
						_frm.AddItemToStatus ( string.Format ("Head {3} Tap {0} max was {1}. GAiVO = {2}.", iTap, iMaxVal, dSetGain, iH ));
					}
				}

				// program agc optimized to disk.
				UpdateHWSettingsForEntireModeSet ( iMode );
				// From here the mode number comes from image setting 6 instead of 1, and all later
				// array writes use it.
				iMode = MainForm._PhxNormData.MapModeSettingsToModeNumber ( 1, 6, iRes );
				// scan 1k lines in dark, save stream
				int [,,] iDarkMaxStart = new int [2,4, _IncomingScannerData[iStreamMap[0]].Width];

				if ( SetMode ( 1,6,iRes,true,false,false,true ) == false )
				{
					_frm.AddItemToStatus ( "The scanner failed to properly respond to the mode select command." );
					MainForm._PhxNormData = SaveData;
					return;
				}
				// LED powers for this mode are zeroed for the dark scan that follows.
				for ( int iH = iHdStart; iH <= iHdEnd; iH++ )
				{
					// led on times
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,0] = 0;	//LED1
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,1] = 0;	//LED2
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,2] = 0;	//LED3
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,3] = 0;	//LED4
				}
				// dark scan
				_bDoStaticScan = true;
				_iNumStaticLines = 1000;
				_bReceiveSingle = true;
				_bSaveStreams = true;
				_bQuietMode = true;
				if ( StartScanning ( true ) == false )
				{
					_frm.AddItemToStatus ( "** Dark Scan Failure, diagnostic stopping." );
					MainForm._PhxNormData = SaveData;
					return;
				}

				_frm.AddItemToStatus ( string.Format ("Gathering per-column dark scan values...", iMode ));
				
				for ( int iH = iHdStart; iH <= iHdEnd; iH++ )
				{
					// At most 1000 rows, and never the last 10 rows of the stream.
					int iLinesToAnalyze = Math.Min ( 1000, _IncomingScannerData[iStreamMap[iH]].Height-10);

					for ( int iChan = 0; iChan < _IncomingScannerData[iStreamMap[iH]].numChansAllocated; iChan++ )
					{
						for ( int x = 0; x < _IncomingScannerData[iStreamMap[iH]].Width; x++ )
						{
							// Stores each column's dark maximum per head and channel; it is
							// subtracted from the page scan's column minimum further down.
							iDarkMaxStart [iH,iChan,x] = FindMaxInArea ( iStreamMap[iH], x, x+1, 0, iLinesToAnalyze, iChan );
						}
					}

				}

				// Okay.  Now we go through and set the led on times until the data is
				// white enough. The OMR offsets (% darkness) are additional for each setting.
				for ( int iH = iHdStart; iH <= iHdEnd; iH++ )
				{
					// Fixed LED powers per head, logged right after they are set; the mode is set
					// again below so the page scan runs with them.
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,0] = 255;	//LED1
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,1] = 255;	//LED2
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,2] = 178;	//LED3
					MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,3] = 170;	//LED4
					_frm.AddItemToStatus ( string.Format ("Head {0} LED Power: Red={1}, Green={2}, Blue={3}, IR={4}.", iH, MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,0], MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,1], MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,2], MainForm._PhxNormData.iRelativePwrFactor [iMode,iH,3] ));
				}

				if ( SetMode(1,6,iRes,true,false,false,true) == false )
				{
					_frm.AddItemToStatus ( "The scanner failed to properly respond to the mode select command." );
					MainForm._PhxNormData = SaveData;
					return;
				}

				// do a page scan
				_bDoStaticScan = true;
				_iNumStaticLines = 1000;
				_bReceiveSingle = true;
				_bSaveStreams = true;
				_bQuietMode = true;
				if ( StartScanning(true) == false )
				{
					_frm.AddItemToStatus ( "** Page Scan Failure, diagnostic stopping." );
					MainForm._PhxNormData = SaveData;
					return;
				}
				else
				{
					// Every tested head is checked for oversaturation, over the same 0..65534 range as before.
					_frm.AddItemToStatus ( "Analyzing data from scan for oversaturation..." );
					// `iStream` here is a head index and is mapped through `iStreamMap`.
					for ( int iStream = iHdStart; iStream <= iHdEnd; iStream++  )
					{
						for ( int iChan = 0; iChan < _IncomingScannerData[iStreamMap[iStream]].numChansAllocated; iChan++ )
						{
							// Any value of 65535 in a channel, in rows up to Height-2, counts as
							// oversaturation and ends the diagnostic.
							if ( VerifyChannelData ( iStreamMap[iStream], 0, 65534, iChan, false, false, -1 ) == false )
							{
								// `ChanDef` is 1-based, so 1 is subtracted to index the LED power
								// slot.
								int iArrayChan = _IncomingScannerData[iStreamMap[iStream]].ChanDef[iChan]-1;
								_frm.AddItemToStatus ( string.Format ("Oversaturation of head {2} {0} channel detected, with LED on time of {1}."
									, _IncomingScannerData[iStreamMap[iStream]].ChanName ( iChan ), MainForm._PhxNormData.iRelativePwrFactor  [iMode,iStream,iArrayChan], iStream));
								MainForm._PhxNormData = SaveData;
								return;
							}
						}
					}
				}
				// now analyze it for power values
				_frm.AddItemToStatus ( "Analyzing data from scan for per-tap measurements..." );
				
				for ( int iH = iHdStart; iH <= iHdEnd; iH++ )
				{
					// dynamic only gets red, ir, and bg (bits.channelbits = 4)
					double fRange = _IncomingScannerData[iStreamMap[iH]].bitsMaxVal;
					for ( int iChan = 0; iChan < _IncomingScannerData[iStreamMap[iH]].numChansAllocated; iChan++ )
					{
						// We don't look at the end of the page because the end tests leave invalid data.
						int iLinesToAnalyze = Math.Min(1000,_IncomingScannerData[iStreamMap[iH]].Height-10);

						// Per tap, the max and min over the analysed rows are logged in the same
						// gain scale as the offset step.
						for ( int iTap = 0; iTap < 6; iTap++ )
						{
							// Hi 
							int iXStart = iTapWidth*iTap;
							int iXEnd = iXStart + iTapWidth;
							int iMaxVal = FindMaxInArea ( iStreamMap[iH], iXStart, iXEnd, 0, iLinesToAnalyze, iChan);
							double dSetGain = (((((double)iMaxVal/65535)*1.2)/1.8)*1000);
							double dSetPower = (1.2/dSetGain);
							_frm.AddItemToStatus ( string.Format ("Head {3} Channel {4} Tap {0} max was {1}. GAiVO = {2}.", iTap, iMaxVal, dSetGain, iH, _IncomingScannerData[iStreamMap[iH]].ChanName ( iChan ) ));

							//  Lo 
							int iMinVal = FindMinInArea ( iStreamMap[iH], iXStart, iXEnd, 0, iLinesToAnalyze, iChan);
							double dSetGain2 = (((((double)iMinVal/65535)*1.2)/1.8)*1000);
							int iBitVal = (int)((-dSetGain2*127.5)/250);
							_frm.AddItemToStatus ( string.Format ("Head {3} Channel {4} Tap {0} min was {1}. GAiVO = {2}.", iTap, iMinVal, dSetGain2, iH, _IncomingScannerData[iStreamMap[iH]].ChanName ( iChan ) ));
						}

						// compute average of tops
						int iMaxVal2 = FindMaxInArea ( iStreamMap[iH], 0, _IncomingScannerData[iStreamMap[iH]].Width, 0, iLinesToAnalyze, iChan);
						double dSetGain3 = (((((double)iMaxVal2/65535)*1.2)/1.8)*1000);
						double dSetPower3 = (1.2/dSetGain3);
						_frm.AddItemToStatus ( string.Format ("Head {2} Channel {3} max was {0}. GAiVO = {1}.", iMaxVal2, dSetGain3, iH, _IncomingScannerData[iStreamMap[iH]].ChanName ( iChan ) ));

						//  Lo 
						int iMinVal2 = FindMinInArea ( iStreamMap[iH], 0, _IncomingScannerData[iStreamMap[iH]].Width, 0, iLinesToAnalyze, iChan);
						double dSetGain4 = (((((double)iMinVal2/65535)*1.2)/1.8)*1000);
						int iBitVal2 = (int)((-dSetGain4*127.5)/250);
						_frm.AddItemToStatus ( string.Format ("Head {2} Channel {3} min was {0}. GAiVO = {1}.", iMinVal2, dSetGain4, iH, _IncomingScannerData[iStreamMap[iH]].ChanName ( iChan ) ));

						// The histogram uses the 8-bit scaled values, so the spot average below is
						// on a 0..255 scale.
						int [] iHist = BuildHistogram ( iStreamMap[iH], 0, _IncomingScannerData[iStreamMap[iH]].Width, 0, iLinesToAnalyze, iChan);
						int iCount = 0;
	
						int iSpotVal = 255;
						long iSum = 0;
						// Takes the 50 brightest samples by walking down from bin 255. For
						// example, bins 255, 254 and 253 holding 0, 30 and 40 take 30 × 254 plus
						// 20 × 253 = 12680, and 12680 / 50 = 253 in long division. The histogram
						// needs at least 50 samples in total.
						while ( iCount < PAPER_SAMPLES_FOR_SPOT_CHECK )
						{
							int iTmpCnt = Math.Min(PAPER_SAMPLES_FOR_SPOT_CHECK-iCount, iHist[iSpotVal]);
							iSum += iSpotVal*iTmpCnt;
							iCount += iTmpCnt;
							iSpotVal--;
						}
						iSum = iSum / PAPER_SAMPLES_FOR_SPOT_CHECK;

						// Dividing by 255 instead of 65535 matches the 8-bit scale of the spot
						// average.
						double dSetGain5 = (((((double)iSum/255)*1.2)/1.8)*1000);
						double dSetPower5 = (1.2/dSetGain5);
						_frm.AddItemToStatus ( string.Format ("Head {2} Channel {3} top {4} avg was {0}. GAiVO = {1}.", iSum, dSetGain5, iH, _IncomingScannerData[iStreamMap[iH]].ChanName ( iChan ), PAPER_SAMPLES_FOR_SPOT_CHECK ));
					}
				}

				int [,,] iColumnDiff = new int [2,4, (int)_IncomingScannerData[iStreamMap[0]].Width];

				// now we have the per tap offsets, recommended AGC at the command line prompt.
				// the programming of our own final offsets to MMC is beyond the scope of this 
				// diagnostic program.
				_frm.AddItemToStatus ( string.Format ("Gathering per-column difference values...", iMode ));
				for ( int iH = iHdStart; iH <= iHdEnd; iH++ )
				{
					for ( int iChan = 0; iChan < _IncomingScannerData[iStreamMap[iH]].numChansAllocated; iChan++ )
					{
						int iMinDiff = (int)_IncomingScannerData[iStreamMap[iH]].bitsMaxVal;
						int iMinDiffX = -1;
						int iLinesToAnalyze = Math.Min(1000,_IncomingScannerData[iStreamMap[iH]].Height-10);

						for ( int x = 0; x < _IncomingScannerData[iStreamMap[iH]].Width; x++ )
						{
							// the dynamic data is offset by the dark values we got
							iColumnDiff [iH,iChan,x] = FindMinInArea ( iStreamMap[iH], x, x+1, 0, iLinesToAnalyze, iChan) - iDarkMaxStart [iH,iChan,x];
							if ( iColumnDiff [iH,iChan,x] < iMinDiff )
							{
								iMinDiffX = x;
								iMinDiff = iColumnDiff [iH,iChan,x];
							}
						}
	
						double dSetGain = (((((double)iMinDiff/65535)*1.2)/1.8)*1000);
						int iBitVal = (int)(((-dSetGain*127.5)/250));
						_frm.AddItemToStatus ( string.Format ("Head {2} Channel {3} min difference was {0} at colum {4}. GAiVO = {1}."
							, iMinDiff, dSetGain, iH, _IncomingScannerData[iStreamMap[iH]].ChanName (iChan), iMinDiffX));
					}
				}
			}

			// Transfer scanner data to main UI
			_MainFormRef.TransferScannerDataToMain ( ref _IncomingScannerData );

			// Restores the saved normalization data before the mode is reset from the form's combo
			// boxes and checkboxes.
			_frm.AddItemToStatus ( "***** Diagnostics complete. ******" );
			MainForm._PhxNormData = SaveData;
			SetMode(this.comboOMRMode.SelectedIndex + 1, this.comboImgMode.SelectedIndex, this.comboResMode.SelectedIndex, this.checkCalScan.Checked, false, true, !chkDownloadCal.Checked );		// not cal
		}
	}
}
