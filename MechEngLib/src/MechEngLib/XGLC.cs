/*
 * Writes a quoted, comma-separated text configuration describing the loudspeaker array in an
 * ArrayModel, using one gain and one delay for the whole array that are given at construction.
 * WriteXglcFile reads the product id of the unit at IndexOfFirstNonSubWoofer and rejects some unit
 * combinations by returning false before any file is opened. Otherwise it calls WriteHeader, which
 * opens the StreamWriter kept in sw, and then calls one data-block writer chosen by that id and by
 * IsMixedGroundStack. Each writer assumes sw is already open. Most element records end with an
 * external-filter section that carries ArrayGain and ArrayDelay, while the base-plate records
 * write zeros there. The two dictionaries filled in the constructor turn product ids into the box
 * and system names that go into the file, and both Dispose and the finally block in WriteXglcFile
 * close the writer.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

namespace MechEngLib
{
    /// <summary>
    /// Implements IDisposable because it holds the StreamWriter in sw. Each WriteXglcFile call
    /// replaces sw with a new writer through WriteHeader, so the name tables built once in the
    /// constructor are shared by every export this instance performs.
    /// </summary>
    public class XGLC : IDisposable
    {
        /// <summary>
        /// Stays null until WriteHeader runs, which is why every Close call in this class is
        /// guarded by a null check. On paths that reject the array before WriteHeader, it still
        /// holds whatever writer an earlier call left there.
        /// </summary>
        private StreamWriter sw;
        /// <summary>
        /// Read by position throughout. The flown writers treat index 1 as the first speaker and
        /// loop upward, while the ground-stacked writers start at the highest index and walk down
        /// to index 0.
        /// </summary>
        private ArrayModel ArrayModel;
        /// <summary>
        /// Written with two decimals as the external-filter Gain of every element that calls it,
        /// but not in the three base-plate records, which hard-code 0.00.
        /// </summary>
        private float ArrayGain;
        /// <summary>
        /// Formatted like ArrayGain. The same delay goes to every non-base-plate element, so this
        /// class gives no element its own delay.
        /// </summary>
        private float ArrayDelay;
        /// <summary>
        /// Translates product ids into Box Type text. Several accessory ids share the value "BP",
        /// which WriteDataBlockGS treats as a marker: it skips those units and leaves them out of
        /// the element count. A lookup with an id that is not a key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> BoxesNames = new Dictionary<string, string>();
        /// <summary>
        /// Translates product ids into the Used System name. Its keys are a subset of the ids in
        /// BoxesNames: it has no "BP" ids, no NO_FRAME and no subwoofer ids ending in SF. A lookup
        /// with any of those throws KeyNotFoundException, which WriteXglcFile turns into a false
        /// result when the lookup happens inside its try block.
        /// </summary>
        private Dictionary<string, string> SystemsNames = new Dictionary<string, string>();

        // ***************************************************************************
        /// <summary>
        /// Creates a new instance of the GLC class.
        /// </summary>
        /// <param name="Model">The array model.</param>
        /// <param name="Gain">The array gain.</param>
        /// <param name="Delay">The array delay.</param>
        public XGLC(ArrayModel Model, float Gain, float Delay)
        {
            // Gain and delay are stored unchanged with no range check. They are only rounded to
            // two decimals when an element is written.
            ArrayModel = Model;
            ArrayGain = Gain;
            ArrayDelay = Delay;

            // Define the names
            BoxesNames.Add("VTX_A12", "VTX A12");
            // Dictionary.Add throws ArgumentException on a repeated key, so each id may be added
            // only once per table, or the constructor itself fails.
            BoxesNames.Add("VTX_A12W", "VTX A12W");
            BoxesNames.Add("VTX_V20", "V20");
            BoxesNames.Add("VTX_V25", "V25-II");
            BoxesNames.Add("VTX_V25_CS", "V25-II-CS");
            BoxesNames.Add("VTX_S25", "S25");
            BoxesNames.Add("VTX_S28", "S28");
            BoxesNames.Add("VTX_B28", "B28");
            BoxesNames.Add("VTX_B35", "VTX B35");
            BoxesNames.Add("VTX_B35G", "VTX B35G");
            BoxesNames.Add("VTX_F3564", "CSX-F35-64");
            BoxesNames.Add("VTX_F3595", "CSX-F35-95");
            BoxesNames.Add("SRX_906LA", "SRX906LA");
            BoxesNames.Add("SRX_910LA", "SRX910LA");
            BoxesNames.Add("SRX_915SF", "SRX915SF");
            BoxesNames.Add("SRX_918SF", "SRX918SF");
            BoxesNames.Add("SRX_912M", "SRX912M");
            BoxesNames.Add("SRX_915M", "SRX915M");
            BoxesNames.Add("SRX_922", "SRX922");
            BoxesNames.Add("AC_15", "AC15");
            BoxesNames.Add("AC_16", "AC16");
            BoxesNames.Add("AC_1826", "AC1826");
            BoxesNames.Add("AC_1895", "AC1895");
            BoxesNames.Add("AC_25", "AC25");
            BoxesNames.Add("AC_26", "AC26");
            BoxesNames.Add("AC_2826", "AC2826");
            BoxesNames.Add("AC_2895", "AC2895");
            // Every id from here to the next group maps to the shared "BP" value. WriteDataBlockGS
            // neither writes nor counts a unit whose box name is "BP", so adding an accessory here
            // hides it from ground-stacked output.
            BoxesNames.Add("VTX_V20_AF", "BP");
            BoxesNames.Add("VTX_V20_BP", "BP");
            BoxesNames.Add("VTX_V25_AF", "BP");
            BoxesNames.Add("VT_4889_AF", "BP");
            BoxesNames.Add("VT_4889_SF", "BP");
            BoxesNames.Add("VTX_A12_BP", "BP");
            BoxesNames.Add("VTX_B28_GND", "BP");
            BoxesNames.Add("VTX_A12_VT_GND", "BP");
            BoxesNames.Add("VTX_B28_VT_GND", "BP");
            BoxesNames.Add("VTX_B35_VT_GND", "BP");
            // These two accessory names are not "BP", so WriteDataBlockGS writes them as real
            // elements and gives them the "Dummy" input config.
            BoxesNames.Add("SRX_906LA_BP", "906 BP");
            BoxesNames.Add("SRX_910LA_BP", "910 BP");
            // NO_FRAME needs a key here because WriteDataBlockGS looks up the box name of every
            // unit before it tests for NO_FRAME.
            BoxesNames.Add("NO_FRAME", "NO_FRAME");

            // Some ids resolve to the system of a related id. For example, the second and fourth
            // entries below give the same text as their neighbours, so those units are exported
            // under a shared Used System.
            SystemsNames.Add("VTX_A12", "VTX A12");
            SystemsNames.Add("VTX_A12W", "VTX A12");
            SystemsNames.Add("VTX_V20", "VTX V20");
            SystemsNames.Add("VTX_S25", "VTX V20");
            SystemsNames.Add("VTX_V25", "VTX V25-II");
            SystemsNames.Add("VTX_V25_CS", "VTX V25-II");
            SystemsNames.Add("VTX_S28", "VTX V25-II");
            SystemsNames.Add("VTX_B28", "VTX B28");
            SystemsNames.Add("VTX_B35", "VTX B35");
            SystemsNames.Add("VTX_B35G", "VTX B35G");
            SystemsNames.Add("VTX_F3564", "CSX-F35-64");
            SystemsNames.Add("VTX_F3595", "CSX-F35-95");
            SystemsNames.Add("SRX_906LA", "SRX906LA");
            SystemsNames.Add("SRX_910LA", "SRX910LA");
            SystemsNames.Add("SRX_912M", "SRX912M");
            SystemsNames.Add("SRX_915M", "SRX915M");
            SystemsNames.Add("SRX_922", "SRX922");
            SystemsNames.Add("AC_15", "AC15");
            SystemsNames.Add("AC_16", "AC16");
            // In this family the system name adds a hyphen that the matching box name in
            // BoxesNames lacks, so the two tables are not interchangeable.
            SystemsNames.Add("AC_1826", "AC18-26");
            SystemsNames.Add("AC_1895", "AC18-95");
            SystemsNames.Add("AC_25", "AC25");
            SystemsNames.Add("AC_26", "AC26");
            SystemsNames.Add("AC_2826", "AC28-26");
            SystemsNames.Add("AC_2895", "AC28-95");
        }
        /// <summary>
        /// Dispose pattern. When disposing is false nothing is released, because the only resource
        /// held is the managed writer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Cleanup code
            if (disposing)
            {
                // The check is needed because an instance disposed before any successful
                // WriteHeader call never opened a writer.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }
        /// <summary>
        /// Releases all the resources.
        /// </summary>
        public void Dispose()
        {
            // Closing a StreamWriter that WriteXglcFile has already closed is allowed, so Dispose
            // is harmless after an export.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Writes the GLC configuration of the array to the given file.
        /// </summary>
        /// <returns>True if saved.</returns>
        /// <param name="FolderPath">The path of the file to write.</param>
        public bool WriteXglcFile(String FolderPath)
        {
            // The id at IndexOfFirstNonSubWoofer decides both the validation below and which
            // writer runs. The fallback branch further down still looks at index 0 for its own
            // system check.
            String FirstUnit = ArrayModel[ArrayModel.IndexOfFirstNonSubWoofer].ProductId;
            // All of this validation runs before the try block and before WriteHeader, so a
            // rejected array returns false without creating or truncating the output file.
            if (FirstUnit == "VTX_A6" || FirstUnit == "VTX_B15")
            {
                if (ArrayModel.IsMixedGroundStack == true)
                {
                    // Walks downward from IndexOfFirst to index 0 inclusive. Any of the listed
                    // subwoofer ids in that range rejects the ground stack for this family.
                    for (int i = ArrayModel.IndexOfFirst; i >= 0; i--)
                    {
                        if (ArrayModel[i].ProductId == "VTX_B18" || ArrayModel[i].ProductId == "VTX_B28" ||
                        ArrayModel[i].ProductId == "VTX_B15G" || ArrayModel[i].ProductId == "VTX_B35" ||
                        ArrayModel[i].ProductId == "VTX_B35G")
                        {
                            return false;
                        }
                    }
                }
            }
            else if (FirstUnit == "VTX_A8" || FirstUnit == "VTX_B18")
            {
                // Same downward scan as the first family, but with a shorter list of subwoofer ids
                // that are not allowed.
                if (ArrayModel.IsMixedGroundStack == true)
                {
                    for (int i = ArrayModel.IndexOfFirst; i >= 0; i--)
                    {
                        if (ArrayModel[i].ProductId == "VTX_B28" || ArrayModel[i].ProductId == "VTX_B35" ||
                        ArrayModel[i].ProductId == "VTX_B35G")
                        {
                            return false;
                        }
                    }
                }
            }
            else if (FirstUnit == "VTX_V25_CS")
            {
                // Scans upward from index 0 to IndexOfLast, excluding IndexOfLast. This family is
                // rejected on the tested id whether or not the array is ground-stacked, unlike the
                // other checks.
                for (int i = 0; i < ArrayModel.IndexOfLast; i++)
                {
                    if (ArrayModel[i].ProductId == "VTX_V20")
                    {
                        return false;
                    }
                }
            }
            else if (ArrayModel.IsMixedGroundStack == true && FirstUnit == "VTX_V20")
            {
                // Only reached for a ground-stacked array whose dispatch id is the tested one. Any
                // unit with the listed subwoofer id at or below IndexOfFirst rejects it.
                for (int i = ArrayModel.IndexOfFirst; i >= 0; i--)
                {
                    if (ArrayModel[i].ProductId == "VTX_B28")
                    {
                        return false;
                    }
                }
            }
            // Opening and writing the file happen inside this try. Any exception thrown here, such
            // as a KeyNotFoundException from the name tables or a StreamWriter failure on a bad
            // path, makes the method return false.
            try
            {
                // The branches repeat the family tests used for validation and add further
                // families. Each calls WriteHeader first, because every writer writes to sw
                // without checking that it is open.
                if (FirstUnit == "VTX_A6" || FirstUnit == "VTX_B15")
                {
                    WriteHeader(FolderPath);
                    if (ArrayModel.IsMixedGroundStack == true)
                    {
                        WriteDataBlockA6GS();
                    }
                    else
                    {
                        WriteDataBlockA6();
                    }
                }
                else if (FirstUnit == "VTX_A8" || FirstUnit == "VTX_B18")
                {
                    WriteHeader(FolderPath);
                    if (ArrayModel.IsMixedGroundStack == true)
                    {
                        WriteDataBlockA8GS();
                    }
                    else
                    {
                        WriteDataBlockA8();
                    }
                }
                else if (FirstUnit == "VTX_A12" || FirstUnit == "VTX_A12W" || FirstUnit == "VTX_B35")
                {
                    // The A12 family also covers arrays whose dispatch unit is one of the two ids
                    // with this system's subwoofer in the name. In ground stacks they are written
                    // with WriteDataBlockA12GS, otherwise with WriteDataBlockA12.
                    WriteHeader(FolderPath);
                    if (ArrayModel.IsMixedGroundStack == true)
                    {
                        WriteDataBlockA12GS();
                    }
                    else
                    {
                        WriteDataBlockA12();
                    }
                }
                else if (FirstUnit == "VTX_F3564" || FirstUnit == "VTX_F3595")
                {
                    // This family always writes a single-element configuration, whatever the
                    // number of units in the model and whether or not it is ground-stacked.
                    WriteHeader(FolderPath);
                    WriteDataBlockF();
                }
                else if (FirstUnit == "AC_15" || FirstUnit == "AC_16" || FirstUnit == "AC_1826" ||
                    FirstUnit == "AC_1895" || FirstUnit == "AC_25" || FirstUnit == "AC_26" ||
                    FirstUnit == "AC_2826" || FirstUnit == "AC_2895")
                {
                    // All eight ids of this family share one writer. It describes the array as one
                    // cluster element named after the unit at index 1.
                    WriteHeader(FolderPath);
                    WriteDataBlockAC();
                }
                else if (FirstUnit == "SRX_912M" || FirstUnit == "SRX_915M" || FirstUnit == "SRX_922")
                {
                    // These three ids also get a single cluster element. Their input config and
                    // filter text depend on the unit's preset and the horn orientation.
                    WriteHeader(FolderPath);
                    WriteDataBlockSRX_PS();
                }
                else
                {
                    // Fallback for ids not matched above. Ground-stacked arrays go through
                    // WriteDataBlockGS and the others through WriteDataBlock.
                    if (ArrayModel.IsMixedGroundStack == true)
                    {
                        // Here the system is chosen from the unit at index 0, not from the
                        // dispatch unit. That id must be a SystemsNames key, or the lookup throws
                        // and the catch returns false.
                        String Name = SystemsNames[ArrayModel[0].ProductId];
                        if (Name == "SRX906LA")
                        {
                            // For this system, any of the three listed subwoofer ids anywhere in
                            // the array rejects the ground stack. The next system rejects only two
                            // of them.
                            for (int i = 0; i < ArrayModel.NumberOfObjects; i++)
                            {
                                String ID = ArrayModel[i].ProductId;
                                if (ID == "SRX_918S" || ID == "SRX_928S" || ID == "SRX_918SF")
                                {
                                    // WriteHeader has not run yet on this path, so sw can only
                                    // hold a writer from an earlier call. No new file is created
                                    // when the array is rejected here.
                                    if (sw != null) { sw.Close(); }
                                    return false;
                                }
                            }
                        }
                        else if (Name == "SRX910LA")
                        {
                            for (int i = 0; i < ArrayModel.NumberOfObjects; i++)
                            {
                                String ID = ArrayModel[i].ProductId;
                                if (ID == "SRX_918S" || ID == "SRX_928S")
                                {
                                    if (sw != null) { sw.Close(); }
                                    return false;
                                }
                            }
                        }
                        // The header is written only after both subwoofer scans pass, so the file
                        // is created only for accepted stacks.
                        WriteHeader(FolderPath);
                        WriteDataBlockGS();
                    }
                    else
                    {
                        WriteHeader(FolderPath);
                        WriteDataBlock();
                    }
                }
            }
            catch (Exception)
            {
                // Leaves a partly written file on disk. The caller only sees false, with no detail
                // about which exception occurred.
                if (sw != null) { sw.Close(); }
                return false;
            }
            finally
            {
                // Runs on every exit from the try, including the early false returns and the
                // catch, so the writer is closed before the method returns. Closing it again here
                // after a close above is allowed.
                if (sw != null) { sw.Close(); }
            }

            // True only when the chosen writer finished without throwing; a successful write
            // returns nowhere else.
            return true;
        }

        /// <summary>
        /// The argument goes straight to the StreamWriter constructor, so it must name a file, not
        /// a folder. An existing file at that path is overwritten, and the writer uses the default
        /// UTF-8 encoding. The blank line ends the header before the Configuration block.
        /// </summary>
        private void WriteHeader(String FolderPath)
        {
            sw = new StreamWriter(FolderPath);
            sw.WriteLine("\"GLC\"");
            sw.WriteLine("\"Format\", \"GLL Configuration\"");
            sw.WriteLine("\"FormatVersion\", \"1.0\"");
            sw.WriteLine("");
        }

        /// <summary>
        /// Counts the units in unitsInArray for which ProductStore.IsAcousticalUnit returns true.
        /// Several writers use this count both for the Elements line and as the upper bound of a
        /// loop over indices 1 to count, so it must match how many consecutive positions from index
        /// 1 hold speakers.
        /// </summary>
        private int SpeakersCount()
        {
            int count = 0;
            foreach (UnitModel item in ArrayModel.unitsInArray)
            {
                if (ProductStore.IsAcousticalUnit(item) == true)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Ground-stacked fallback writer. It takes the system from index 0, picks the frame text
        /// from the ids at the two ends of the array, and writes elements from the highest index
        /// down to 0, skipping accessories.
        /// </summary>
        private void WriteDataBlockGS()
        {
            String sys = SystemsNames[ArrayModel[0].ProductId];

            sw.WriteLine("\"Configuration\"");
            // The two paired systems get a combined Used System label and version field 2.0. Every
            // other system writes its own name twice with 1.10.
            if (sys == "SRX906LA")
            {
                sw.WriteLine("   \"Used System\", \"" + sys + " & SRX915SF\", \"" + sys + "\", \"LA\", 2.0, \"JBL Professional\"");
            }
            else if (sys == "SRX910LA")
            {
                sw.WriteLine("   \"Used System\", \"" + sys + " & SRX918SF\", \"" + sys + "\", \"LA\", 2.0, \"JBL Professional\"");
            }
            else
            {
                sw.WriteLine("   \"Used System\", \"" + sys + "\", \"" + sys + "\", \"LA\", 1.10, \"JBL Professional\"");
            }
            // Both condition groups produce the same "Floor" frame. "Ground Stacked" is written
            // only when neither group matches the ids at the two ends of the array.
            if (ArrayModel.First.ProductId == "SRX_906LA_BP" || ArrayModel.Last.ProductId == "SRX_915SF" || ArrayModel.Last.ProductId == "SRX_906LA")
            {
                sw.WriteLine("   \"Frame\", \"Floor\"");
            }
            else if (ArrayModel.First.ProductId == "SRX_910LA_BP" || ArrayModel.First.ProductId == "SRX_918SF" || ArrayModel.Last.ProductId == "SRX_910LA")
            {
                sw.WriteLine("   \"Frame\", \"Floor\"");
            }
            else
            {
                sw.WriteLine("   \"Frame\", \"Ground Stacked\"");
            }
            // Starts from the full object count and subtracts one for each unit the loop below
            // will skip. For example, 5 objects with one "BP" accessory and one NO_FRAME give
            // Elements 3, which matches the three records written.
            int ElementCount = ArrayModel.NumberOfObjects;
            for (int i = 0; i < ArrayModel.NumberOfObjects; i++)
            {
                // Every unit, including NO_FRAME, is looked up in BoxesNames, so an id missing
                // from that table aborts the export with KeyNotFoundException.
                String boxName = BoxesNames[ArrayModel[i].ProductId];
                if (ArrayModel[i].ProductId == "NO_FRAME" || boxName == "BP")
                {
                    ElementCount--;
                }
            }
            sw.WriteLine("   \"Pinpoint Used\", \"No\"");
            sw.WriteLine("   \"Pinpoint\", 0");
            sw.WriteLine("   \"Angle\", 0.00");
            int ArraySize = ArrayModel.NumberOfObjects - 1;
            sw.WriteLine("   \"Elements\", " + ElementCount.ToString());
            // Walks from the last index down to 0, so elements appear in the file in the reverse
            // of model order.
            for (int i = ArraySize; i >= 0; i--)
            {
                String boxName = BoxesNames[ArrayModel[i].ProductId];
                // These two skips must stay in step with the decrements above, or the Elements
                // line will disagree with the number of Element records.
                if (boxName == "BP") continue;
                if (ArrayModel[i].ProductId == "NO_FRAME") continue;

                sw.WriteLine("      \"Element\"");
                // The rear suffix is added before the comparisons below, so the box-name tests
                // that follow see the name with " REAR" attached.
                if (ArrayModel[i].orientation == _Orientation.REAR)
                {
                    boxName += " REAR";
                }
                sw.WriteLine("         \"Box Type\", \"" + boxName + "\"");
                // For these box names the connecting angle comes from the unit at i + 1, the one
                // written just before it. All other boxes use their own AngleLabel.
                if (boxName == "V20" || boxName == "SRX906LA" || boxName == "SRX910LA")
                {
                    // AngleLabel is written with two decimals and invariant culture, so the
                    // separator is a dot whatever the machine locale. An angle of 7.5 is written
                    // as 7.50.
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i + 1].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                else
                {
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                sw.WriteLine("         \"Gain\", " + ArrayModel[i].Gain.ToString("F02", CultureInfo.InvariantCulture));
                // The two accessory names that survive the "BP" filter carry no signal, so they
                // get the "Dummy" input config. Every other element gets "InputConfig".
                if (boxName == "906 BP" || boxName == "910 BP")
                {
                    sw.WriteLine("         \"Input Config\", \"Dummy\"");
                }
                else
                {
                    sw.WriteLine("         \"Input Config\", \"InputConfig\"");
                }
                sw.WriteLine("            \"Inputs\", 1");
                sw.WriteLine("               \"Input\"");
                // In subwoofer presets, underscores become spaces. For the two SF ids, "SF" is
                // then replaced by " front" or " rear" according to orientation, while other
                // rear-facing subwoofers get " REAR" appended. For example, a front-facing preset
                // "AB_18SF" becomes "AB 18 front".
                if (ProductStore.IsSubwoofer(ArrayModel[i]) == true)
                {
                    String preset = ArrayModel[i].Preset;
                    preset = preset.Replace('_', ' ');
                    if (ArrayModel[i].ProductId == "SRX_915SF" || ArrayModel[i].ProductId == "SRX_918SF")
                    {
                        if (ArrayModel[i].orientation == _Orientation.REAR)
                        {
                            preset = preset.Replace("SF", " rear");
                        }
                        else
                        {
                            preset = preset.Replace("SF", " front");
                        }
                    }
                    else
                    {
                        if (ArrayModel[i].orientation == _Orientation.REAR)
                        {
                            preset += " REAR";
                        }
                    }
                    sw.WriteLine("                  \"Internal Filter\", \"" + preset + "\"");
                }
                else
                {
                    // When the system is the A12 one, every non-subwoofer filter gets a fixed
                    // prefix before the preset, with underscores turned into spaces.
                    if (sys == "VTX A12")
                    {
                        String unitfilter = ArrayModel[i].Preset;
                        sw.WriteLine("                  \"Internal Filter\", \"VTX " + unitfilter.Replace('_', ' ') + "\"");
                    }
                    else if (ArrayModel[i].ProductId == "VTX_V25" || ArrayModel[i].ProductId == "VTX_V25_CS")
                    {
                        String png = string.Empty;
                        // Only these three presets are mapped. Any other preset leaves png empty,
                        // and an empty Internal Filter is written.
                        switch (ArrayModel[i].Preset)
                        {
                            case "V25_II":
                                png = "V25-II";
                                break;
                            case "V25_II_60":
                                png = "V25-II 60";
                                break;
                            case "V25_II_80":
                                png = "V25-II 80";
                                break;
                        }
                        sw.WriteLine("                  \"Internal Filter\", \"" + png + "\"");
                    }
                    else if (ArrayModel[i].ProductId == "SRX_906LA" || ArrayModel[i].ProductId == "SRX_910LA")
                    {
                        String png = string.Empty;
                        // The two fill presets, with or without the 80 suffix, are mapped to short
                        // names. Any other preset is written with its underscores replaced by
                        // spaces.
                        if (ArrayModel[i].Preset == "SRX906LA_FL" || ArrayModel[i].Preset == "SRX910LA_FL")
                        {
                            png = "Fill";
                        }
                        else if (ArrayModel[i].Preset == "SRX906LA_FL_80" || ArrayModel[i].Preset == "SRX910LA_FL_80")
                        {
                            png = "Fill-LC";
                        }
                        else
                        {
                            png = ArrayModel[i].Preset.Replace('_', ' ');
                        }
                        sw.WriteLine("                  \"Internal Filter\", \"" + png + "\"");
                    }
                    else
                    {
                        // This is the only branch here that accepts a null Preset. The Replace
                        // calls in the other branches would throw NullReferenceException, and
                        // WriteXglcFile would report that as false.
                        if (ArrayModel[i].Preset == null)
                        {
                            sw.WriteLine("                  \"Internal Filter\", \"\""); ;
                        }
                        else
                        {
                            String unitfilter = ArrayModel[i].Preset;
                            sw.WriteLine("                  \"Internal Filter\", \"" + unitfilter.Replace('_', ' ') + "\""); ;
                        }
                    }
                }
                // This external-filter section is the same in every element of every writer,
                // except for the gain and delay values. Only ArrayGain and ArrayDelay vary, so no
                // element gets its own correction.
                sw.WriteLine("                  \"External Filter\"");
                sw.WriteLine("                     \"GFB\"");
                sw.WriteLine("                     \"Format\", \"General Lspk\"");
                sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Bypass\", \"No\"");
                // The F02 format gives fixed two-decimal output, so -3.456 is written as -3.46 and
                // 0 as 0.00.
                sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Invert Polarity\", \"No\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Filters\", 0");
            }
            // The blank line closes the Configuration block.
            sw.WriteLine("");
        }

        /// <summary>
        /// Non-ground-stacked fallback writer. It treats index 1 as the first speaker and walks
        /// upward. The Elements count comes from SpeakersCount, and the loop bound is extended past
        /// units with the DF id.
        /// </summary>
        private void WriteDataBlock()
        {
            // Neither SF subwoofer id is a SystemsNames key. So when a subwoofer sits at index 1,
            // its paired line-array id is used for the system lookup instead.
            String first = ArrayModel[1].ProductId;
            if (first == "SRX_915SF")
            {
                first = "SRX_906LA";
            }
            else if (first == "SRX_918SF")
            {
                first = "SRX_910LA";
            }

            String sys = SystemsNames[first];
            sw.WriteLine("\"Configuration\"");
            // Same Used System rule as WriteDataBlockGS: combined label and version 2.0 for the
            // two paired systems, and the plain name with 1.10 otherwise.
            if (sys == "SRX906LA")
            {
                sw.WriteLine("   \"Used System\", \"" + sys + " & SRX915SF\", \"" + sys + "\", \"LA\", 2.0, \"JBL Professional\"");
            }
            else if (sys == "SRX910LA")
            {
                sw.WriteLine("   \"Used System\", \"" + sys + " & SRX918SF\", \"" + sys + "\", \"LA\", 2.0, \"JBL Professional\"");
            }
            else
            {
                sw.WriteLine("   \"Used System\", \"" + sys + "\", \"" + sys + "\", \"LA\", 1.10, \"JBL Professional\"");
            }
            // Used only by the default frame text. That text appends the id of ArrayModel.First
            // with underscores turned into spaces to a fixed prefix and suffix.
            String unitID = ArrayModel.First.ProductId;
            if (sys == "VTX V20" || sys == "VTX V25-II")
            {
                sw.WriteLine("   \"Frame\", \"Suspended Array\"");
            }
            else if (sys == "VTX A12")
            {
                sw.WriteLine("   \"Frame\", \"VTX A12 AF | Flown Array\"");
            }
            else if (sys == "VTX B28")
            {
                sw.WriteLine("   \"Frame\", \"VTX B28 SB | Flown Array\"");
            }
            else if (sys == "SRX906LA")
            {
                sw.WriteLine("   \"Frame\", \"SRX906LA AF\"");
            }
            else if (sys == "SRX910LA")
            {
                sw.WriteLine("   \"Frame\", \"SRX910LA AF\"");
            }
            else
            {
                sw.WriteLine("   \"Frame\", \"VTX " + unitID.Replace('_', ' ') + " | Flown Array\"");
            }
            // The Elements line is written before the loop, so units skipped by the DF test below
            // are not counted in it.
            int ElementCount = SpeakersCount();
            sw.WriteLine("   \"Pinpoint Used\", \"No\"");
            sw.WriteLine("   \"Pinpoint\", 0");
            sw.WriteLine("   \"Angle\", 0.00");
            sw.WriteLine("   \"Elements\", " + ElementCount.ToString());
            // A unit with the DF id is not written, and ElementCount is raised by one so the loop
            // reads one more position. For example, with a count of 3 and a DF unit at index 2,
            // the loop reads indices 1 to 4 and writes indices 1, 3 and 4.
            for (int i = 1; i <= ElementCount; i++)
            {
                if (ArrayModel[i].ProductId == "VTX_V20_DF")
                {
                    ElementCount++;
                    continue;
                }
                sw.WriteLine("      \"Element\"");
                String boxName = BoxesNames[ArrayModel[i].ProductId];
                if (ArrayModel[i].orientation == _Orientation.REAR)
                {
                    boxName += " REAR";
                }
                sw.WriteLine("         \"Box Type\", \"" + boxName + "\"");
                // The top element's angle is never taken from the model. It is 0.50 for the two
                // paired systems and 0.00 for every other system.
                if (i == 1)
                {
                    if (sys == "SRX906LA" || sys == "SRX910LA")
                    {
                        sw.WriteLine("         \"Connecting Angle\", 0.50");
                    }
                    else
                    {
                        sw.WriteLine("         \"Connecting Angle\", 0.00");
                    }
                }
                else if (i > 1 && boxName == "V20" && ArrayModel[i - 1].ProductId == "VTX_V20_DF")
                {
                    // The DF unit has no Element record of its own, so this is where its
                    // AngleLabel is written.
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i - 1].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                else
                {
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                sw.WriteLine("         \"Gain\", " + ArrayModel[i].Gain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("         \"Input Config\", \"InputConfig\"");
                sw.WriteLine("            \"Inputs\", 1");
                sw.WriteLine("               \"Input\"");
                // Underscores become spaces in every subwoofer branch. The two SF ids also get "
                // front" in place of "SF", and any rear-facing subwoofer then has " REAR"
                // appended, after that replacement.
                if (ProductStore.IsSubwoofer(ArrayModel[i]) == true)
                {
                    String line = ArrayModel[i].Preset;
                    if (ArrayModel[i].ProductId == "SRX_915SF" || ArrayModel[i].ProductId == "SRX_918SF")
                    {
                        line = line.Replace('_', ' ');
                        line = line.Replace("SF", " front");
                    }
                    else if (ArrayModel[i].ProductId == "VTX_B28")
                    {
                        line = line.Replace('_', ' ');
                    }
                    else
                    {
                        line = line.Replace('_', ' ');
                    }
                    if (ArrayModel[i].orientation == _Orientation.REAR)
                    {
                        line += " REAR";
                    }
                    sw.WriteLine("                  \"Internal Filter\", \"" + line + "\"");
                }
                else
                {
                    if (sys == "VTX A12")
                    {
                        // Removes every "W" in the preset, not just a trailing one, before turning
                        // underscores into spaces and adding the prefix.
                        String VTX_Id = ArrayModel[i].Preset.Replace("W", "");
                        sw.WriteLine("                  \"Internal Filter\", \"VTX " + VTX_Id.Replace('_', ' ') + "\"");
                    }
                    else if (ArrayModel[i].ProductId == "VTX_V25" || ArrayModel[i].ProductId == "VTX_V25_CS")
                    {
                        String png = string.Empty;
                        // Same three-way preset map as in WriteDataBlockGS. An unmapped preset
                        // writes an empty Internal Filter.
                        switch (ArrayModel[i].Preset)
                        {
                            case "V25_II":
                                png = "V25-II";
                                break;
                            case "V25_II_60":
                                png = "V25-II 60";
                                break;
                            case "V25_II_80":
                                png = "V25-II 80";
                                break;
                        }
                        sw.WriteLine("                  \"Internal Filter\", \"" + png + "\"");
                    }
                    else if (ArrayModel[i].ProductId == "SRX_906LA" || ArrayModel[i].ProductId == "SRX_910LA")
                    {
                        String png = string.Empty;
                        if (ArrayModel[i].Preset == "SRX906LA_FL" || ArrayModel[i].Preset == "SRX910LA_FL")
                        {
                            png = "Fill";
                        }
                        else if (ArrayModel[i].Preset == "SRX906LA_FL_80" || ArrayModel[i].Preset == "SRX910LA_FL_80")
                        {
                            png = "Fill-LC";
                        }
                        else
                        {
                            png = ArrayModel[i].Preset.Replace('_', ' ');
                        }
                        sw.WriteLine("                  \"Internal Filter\", \"" + png + "\"");
                    }
                    else
                    {
                        // Unlike WriteDataBlockGS, there is no null guard here, so a unit with no
                        // Preset makes Replace throw and ends the export with false.
                        String unitfilter = ArrayModel[i].Preset;
                        sw.WriteLine("                  \"Internal Filter\", \"" + unitfilter.Replace('_', ' ') + "\"");
                    }
                }
                sw.WriteLine("                  \"External Filter\"");
                sw.WriteLine("                     \"GFB\"");
                sw.WriteLine("                     \"Format\", \"General Lspk\"");
                sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Bypass\", \"No\"");
                sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Invert Polarity\", \"No\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Filters\", 0");
            }
            sw.WriteLine("");
        }

        /// <summary>
        /// Ground-stacked writer for the A6 family. Elements is SpeakersCount plus one, and the
        /// loop visits indices from that count down to 0. The base-plate id is written as a fixed
        /// coupling-frame record through WriteA6_BP.
        /// </summary>
        private void WriteDataBlockA6GS()
        {
            String sys = "VTX A6";
            sw.WriteLine("\"Configuration\"");
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"" + sys + "\", \"LA\", 2.0, \"JBL Professional\"");
            sw.WriteLine("   \"Frame\", \"Floor\"");
            sw.WriteLine("   \"Pinpoint Used\", \"No\"");
            sw.WriteLine("   \"Pinpoint\", 0");
            sw.WriteLine("   \"Angle\", 0.00");
            int ElementCount = SpeakersCount();
            // Example: 4 speakers give Elements 5, and the loop visits indices 4, 3, 2, 1 and 0.
            // So the base plate is expected to fill the one position left over.
            sw.WriteLine("   \"Elements\", " + (ElementCount + 1).ToString());
            for (int i = ElementCount; i >= 0; i--)
            {
                String ProdType = ArrayModel[i].ProductId;
                if (ProdType == "VTX_A6_BP")
                {
                    WriteA6_BP();
                    continue;
                }
                else
                {
                    sw.WriteLine("      \"Element\"");
                    // Only two ids get a Box Type line. Any other non-base-plate id still gets an
                    // Element record, but without a box type.
                    if (ProdType == "VTX_A6")
                    {
                        sw.WriteLine("         \"Box Type\", \"A6-LA\"");
                    }
                    else if (ProdType == "VTX_B15")
                    {
                        // Orientation is nullable, and GetValueOrDefault turns null into the
                        // enum's default value. So a unit with no orientation counts as
                        // front-facing only if FRONT is that default.
                        if (ArrayModel[i].orientation.GetValueOrDefault() == _Orientation.FRONT)
                        {
                            sw.WriteLine("         \"Box Type\", \"B15\"");
                        }
                        else
                        {
                            sw.WriteLine("         \"Box Type\", \"B15 rear\"");
                        }
                    }

                    // The speaker takes its angle from the unit at i + 1, the one written just
                    // before it in this downward walk. The subwoofer uses its own AngleLabel.
                    if (ProdType == "VTX_A6")
                    {
                        sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i + 1].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                    }
                    sw.WriteLine("         \"Gain\", " + ArrayModel[i].Gain.ToString("F02", CultureInfo.InvariantCulture));
                    if (ProdType == "VTX_A6")
                    {
                        sw.WriteLine("         \"Input Config\", \"A6-pas-Xov\"");
                    }
                    else
                    {
                        sw.WriteLine("         \"Input Config\", \"InputConfig\"");
                    }
                    sw.WriteLine("            \"Inputs\", 1");
                    sw.WriteLine("               \"Input\"");
                    // The subwoofer filter depends on orientation and on whether the preset equals
                    // "B15_80". Any other preset, including null, falls back to the 60 variant.
                    if (ProductStore.IsSubwoofer(ArrayModel[i]) == true)
                    {
                        String id = ArrayModel[i].Preset;
                        if (ArrayModel[i].orientation.GetValueOrDefault() == _Orientation.FRONT)
                        {
                            if (id == "B15_80")
                            {
                                sw.WriteLine("                  \"Internal Filter\", \"B15 front 80\"");
                            }
                            else
                            {
                                sw.WriteLine("                  \"Internal Filter\", \"B15 front 60\"");
                            }
                        }
                        else
                        {
                            if (id == "B15_80")
                            {
                                sw.WriteLine("                  \"Internal Filter\", \"B15 rear 80\"");
                            }
                            else
                            {
                                sw.WriteLine("                  \"Internal Filter\", \"B15 rear 60\"");
                            }
                        }
                    }
                    else
                    {
                        // Only these three presets produce an Internal Filter line. For any other
                        // preset the record goes straight to the External Filter line with no
                        // internal filter.
                        switch (ArrayModel[i].Preset)
                        {
                            case "A6_80":
                                sw.WriteLine("                  \"Internal Filter\", \"A6 LA\"");
                                break;
                            case "A6_FL_80":
                                sw.WriteLine("                  \"Internal Filter\", \"A6 FL\"");
                                break;
                            case "A6_SA_80":
                                sw.WriteLine("                  \"Internal Filter\", \"A6 SA\"");
                                break;
                        }
                    }
                    //
                    // Add the external filter here
                    //
                    sw.WriteLine("                  \"External Filter\"");
                    sw.WriteLine("                     \"GFB\"");
                    sw.WriteLine("                     \"Format\", \"General Lspk\"");
                    sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
                    sw.WriteLine("");
                    sw.WriteLine("                     \"Bypass\", \"No\"");
                    sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
                    sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
                    sw.WriteLine("                     \"Invert Polarity\", \"No\"");
                    sw.WriteLine("");
                    sw.WriteLine("                     \"Filters\", 0");
                }
            }
        }

        /// <summary>
        /// Flown writer for the A6 family. It writes a fixed frame and one record for each index
        /// from 1 to SpeakersCount, with box type, filter and input config chosen by product id
        /// exactly as in WriteDataBlockA6GS.
        /// </summary>
        private void WriteDataBlockA6()
        {
            int ElementCount = SpeakersCount();
            String sys = "VTX A6";
            sw.WriteLine("\"Configuration\"");
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"" + sys + "\", \"LA\", 2.0, \"JBL Professional\"");
            sw.WriteLine("   \"Frame\", \"A6-B15 Frame\"");
            sw.WriteLine("   \"Pinpoint Used\", \"No\"");
            sw.WriteLine("   \"Pinpoint\", 0");
            sw.WriteLine("   \"Angle\", 0.00");
            sw.WriteLine("   \"Elements\", " + ElementCount.ToString());
            for (int i = 1; i <= ElementCount; i++)
            {
                sw.WriteLine("      \"Element\"");
                String ProdType = ArrayModel[i].ProductId;

                if (ProdType == "VTX_B15")
                {
                    if (ArrayModel[i].orientation.GetValueOrDefault() == _Orientation.FRONT)
                    {
                        sw.WriteLine("         \"Box Type\", \"B15\"");
                    }
                    else
                    {
                        sw.WriteLine("         \"Box Type\", \"B15 rear\"");
                    }
                }
                else if (ProdType == "VTX_A6")
                {
                    sw.WriteLine("         \"Box Type\", \"A6-LA\"");
                }
                if (i == 0)
                {
                    sw.WriteLine("         \"Connecting Angle\", " + ((int)ArrayModel.First.AngleAbsolute).ToString());
                }
                else
                {
                    // Each element writes its own AngleLabel, unlike the ground-stacked variant,
                    // which reads the angle of the unit at i + 1.
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                sw.WriteLine("         \"Gain\", " + ArrayModel[i].Gain.ToString("F02", CultureInfo.InvariantCulture));
                //
                // if the box is an A6, then Input Config is A6-pas-Xov, otherwise is the normal.
                //
                if (ProdType == "VTX_A6")
                {
                    sw.WriteLine("         \"Input Config\", \"A6-pas-Xov\"");
                }
                else
                {
                    sw.WriteLine("         \"Input Config\", \"InputConfig\"");
                }
                sw.WriteLine("            \"Inputs\", 1");
                sw.WriteLine("               \"Input\"");
                // The subwoofer filter choice is the same as in WriteDataBlockA6GS: orientation
                // picks front or rear, and only the "B15_80" preset gives the 80 variant.
                if (ProductStore.IsSubwoofer(ArrayModel[i]) == true)
                {
                    String id = ArrayModel[i].Preset;
                    if (ArrayModel[i].orientation.GetValueOrDefault() == _Orientation.FRONT)
                    {
                        if (id == "B15_80")
                        {
                            sw.WriteLine("                  \"Internal Filter\", \"B15 front 80\"");
                        }
                        else
                        {
                            sw.WriteLine("                  \"Internal Filter\", \"B15 front 60\"");
                        }
                    }
                    else
                    {
                        if (id == "B15_80")
                        {
                            sw.WriteLine("                  \"Internal Filter\", \"B15 rear 80\"");
                        }
                        else
                        {
                            sw.WriteLine("                  \"Internal Filter\", \"B15 rear 60\"");
                        }
                    }
                }
                else
                {
                    // As in the ground-stacked variant, a preset outside these three writes no
                    // Internal Filter line.
                    switch (ArrayModel[i].Preset)
                    {
                        case "A6_80":
                            sw.WriteLine("                  \"Internal Filter\", \"A6 LA\"");
                            break;
                        case "A6_FL_80":
                            sw.WriteLine("                  \"Internal Filter\", \"A6 FL\"");
                            break;
                        case "A6_SA_80":
                            sw.WriteLine("                  \"Internal Filter\", \"A6 SA\"");
                            break;
                    }
                }
                //
                // Add the external filter here
                //
                sw.WriteLine("                  \"External Filter\"");
                sw.WriteLine("                     \"GFB\"");
                sw.WriteLine("                     \"Format\", \"General Lspk\"");

                sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Bypass\", \"No\"");
                sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Invert Polarity\", \"No\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Filters\", 0");
            }
        }

        /// <summary>
        /// Ground-stacked writer for the A8 family. It walks from the last index down to 0, writes
        /// the base-plate id through WriteA8_BP, and skips the ground-plate id.
        /// </summary>
        private void WriteDataBlockA8GS()
        {
            String sys = "VTX A8";
            sw.WriteLine("\"Configuration\"");
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"" + sys + "\", \"LA\", 1.10, \"JBL Professional\"");
            sw.WriteLine("   \"Frame\", \"Ground Stacked\"");
            sw.WriteLine("   \"Pinpoint Used\", \"No\"");
            sw.WriteLine("   \"Pinpoint\", 0");
            sw.WriteLine("   \"Angle\", 0.00");
            // Elements is the full object count, minus one only when the last unit is the
            // ground-plate id. For example, 6 objects ending in it give Elements 5 while the loop
            // still visits indices 5 down to 0 and skips index 5.
            int ElementCount = ArrayModel.NumberOfObjects;
            int ArraySize = ArrayModel.NumberOfObjects - 1;
            if (ArrayModel[ArraySize].ProductId == "VTX_B18_GND")
            {
                ElementCount--;
            }
            sw.WriteLine("   \"Elements\", " + ElementCount.ToString());
            for (int i = ArraySize; i >= 0; i--)
            {
                String ProdType = ArrayModel[i].ProductId;
                if (ProdType == "VTX_A8_BP")
                {
                    WriteA8_BP();
                    continue;
                }
                // The ground-plate unit gets no record at all, unlike the base plate above it,
                // which is written as a fixed record.
                if (ProdType == "VTX_B18_GND")
                {
                    continue;
                }
                sw.WriteLine("      \"Element\"");
                if (ProdType == "VTX_A8")
                {
                    sw.WriteLine("         \"Box Type\", \"A8\"");
                }
                else if (ProdType == "VTX_B18")
                {
                    if (ArrayModel[i].orientation.GetValueOrDefault() == _Orientation.FRONT)
                    {
                        sw.WriteLine("         \"Box Type\", \"B18\"");
                    }
                    else
                    {
                        sw.WriteLine("         \"Box Type\", \"B18 REAR\"");
                    }
                }
                if (ProdType == "VTX_A8")
                {
                    // The speaker takes the angle of the unit at i + 1, the one written before it
                    // in this downward walk. Other boxes use their own AngleLabel.
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i + 1].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                else
                {
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                sw.WriteLine("         \"Gain\", " + ArrayModel[i].Gain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("         \"Input Config\", \"InputConfig\"");
                sw.WriteLine("            \"Inputs\", 1");
                sw.WriteLine("               \"Input\"");
                // Underscores in the subwoofer preset become spaces, and any orientation other
                // than FRONT, including null when FRONT is not the enum's default, appends "
                // REAR".
                if (ProductStore.IsSubwoofer(ArrayModel[i]) == true)
                {
                    String id = ArrayModel[i].Preset;
                    id = id.Replace('_', ' ');
                    if (ArrayModel[i].orientation.GetValueOrDefault() == _Orientation.FRONT)
                    {
                        sw.WriteLine("                  \"Internal Filter\", \"" + id + "\"");
                    }
                    else
                    {
                        sw.WriteLine("                  \"Internal Filter\", \"" + id + " REAR\"");
                    }
                }
                else
                {
                    String unitfilter = ArrayModel[i].Preset;
                    sw.WriteLine("                  \"Internal Filter\", \"" + unitfilter.Replace('_', ' ') + "\"");
                }
                //
                // Add the external filter here
                //
                sw.WriteLine("                  \"External Filter\"");
                sw.WriteLine("                     \"GFB\"");
                sw.WriteLine("                     \"Format\", \"General Lspk\"");
                sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Bypass\", \"No\"");
                sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Invert Polarity\", \"No\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Filters\", 0");
            }
        }

        /// <summary>
        /// Flown writer for the A8 family. It writes one record for each index from 1 to
        /// SpeakersCount and uses each unit's own angle.
        /// </summary>
        private void WriteDataBlockA8()
        {
            int ElementCount = SpeakersCount();
            String sys = "VTX A8";
            sw.WriteLine("\"Configuration\"");
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"" + sys + "\", \"LA\", 1.10, \"JBL Professional\"");
            sw.WriteLine("   \"Frame\", \"Suspended Array\"");
            sw.WriteLine("   \"Pinpoint Used\", \"No\"");
            sw.WriteLine("   \"Pinpoint\", 0");
            sw.WriteLine("   \"Angle\", 0.00");
            sw.WriteLine("   \"Elements\", " + ElementCount.ToString());
            for (int i = 1; i <= ElementCount; i++)
            {
                sw.WriteLine("      \"Element\"");
                // Only the subwoofer id is tested. Every other unit in this range is written with
                // the speaker's box type.
                if (ArrayModel[i].ProductId == "VTX_B18")
                {
                    if (ArrayModel[i].orientation.GetValueOrDefault() == _Orientation.FRONT)
                    {
                        sw.WriteLine("         \"Box Type\", \"B18\"");
                    }
                    else
                    {
                        sw.WriteLine("         \"Box Type\", \"B18 REAR\"");
                    }
                }
                else
                {
                    sw.WriteLine("         \"Box Type\", \"A8\"");
                }
                sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("         \"Gain\", " + ArrayModel[i].Gain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("         \"Input Config\", \"InputConfig\"");
                sw.WriteLine("            \"Inputs\", 1");
                sw.WriteLine("               \"Input\"");
                // Same subwoofer filter rule as the ground-stacked variant. Non-subwoofer presets
                // only have their underscores replaced, so a null preset throws.
                if (ProductStore.IsSubwoofer(ArrayModel[i]) == true)
                {
                    String id = ArrayModel[i].Preset;
                    id = id.Replace('_', ' ');
                    if (ArrayModel[i].orientation.GetValueOrDefault() == _Orientation.FRONT)
                    {
                        sw.WriteLine("                  \"Internal Filter\", \"" + id + "\"");
                    }
                    else
                    {
                        sw.WriteLine("                  \"Internal Filter\", \"" + id + " REAR\"");
                    }
                }
                else
                {
                    String unitfilter = ArrayModel[i].Preset;
                    sw.WriteLine("                  \"Internal Filter\", \"" + unitfilter.Replace('_', ' ') + "\"");
                }
                //
                // Add the external filter here
                //
                sw.WriteLine("                  \"External Filter\"");
                sw.WriteLine("                     \"GFB\"");
                sw.WriteLine("                     \"Format\", \"General Lspk\"");
                sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Bypass\", \"No\"");
                sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Invert Polarity\", \"No\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Filters\", 0");
            }
        }

        /// <summary>
        /// Ground-stacked writer for the A12 family. It drops a trailing NO_FRAME, walks from the
        /// top index down to 0, and writes the base-plate id through WriteA12_BP.
        /// </summary>
        private void WriteDataBlockA12GS()
        {
            int ElementCount = ArrayModel.NumberOfObjects;
            int ArraySize = ArrayModel.NumberOfObjects - 1;
            String sys = "VTX A12 B35";
            sw.WriteLine("\"Configuration\"");
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"" + sys + "\", \"LA\", 9.00, \"JBL Professional\"");
            // A trailing NO_FRAME is removed from both the count and the loop start. For example,
            // 6 objects ending in NO_FRAME give Elements 5, and the loop starts at index 4.
            if (ArrayModel[ArraySize].ProductId == "NO_FRAME") { ElementCount--; ArraySize--; }
            sw.WriteLine("   \"Frame\", \"Floor\"");
            sw.WriteLine("   \"Pinpoint Used\", \"No\"");
            sw.WriteLine("   \"Pinpoint\", 0");
            sw.WriteLine("   \"Angle\", 0.00");
            sw.WriteLine("   \"Elements\", " + ElementCount.ToString());

            for (int i = ArraySize; i >= 0; i--)
            {
                String ProdType = ArrayModel[i].ProductId;
                // The base plate is still counted in Elements, because WriteA12_BP writes a full
                // Element record for it.
                if (ProdType == "VTX_A12_BP")
                {
                    WriteA12_BP();
                    continue;
                }
                sw.WriteLine("      \"Element\"");
                if (ProdType == "VTX_A12")
                {
                    sw.WriteLine("         \"Box Type\", \"VTX A12\"");
                }
                else if (ProdType == "VTX_A12W")
                {
                    sw.WriteLine("         \"Box Type\", \"VTX A12W\"");
                }
                else if (ProdType == "VTX_B35")
                {
                    sw.WriteLine("         \"Box Type\", \"VTX B35\"");
                }
                else if (ProdType == "VTX_B35G")
                {
                    sw.WriteLine("         \"Box Type\", \"VTX B35G\"");
                }
                //Weird Naming
                else if (ProdType == "VTX_B35_VT_GND" || ProdType == "VTX_B35G_VT_GND")
                {
                    sw.WriteLine("         \"Box Type\", \"VTX B35 VT + A12 VT GND\"");
                }
                else if (ProdType == "VTX_A12_VT_GND")
                {
                    sw.WriteLine("         \"Box Type\", \"VTX A12 VT + A12 VT GND\"");
                }
                // Only the two speaker ids take their angle from i + 1. Subwoofers and ground
                // plates use their own AngleLabel.
                if (ProdType == "VTX_A12" || ProdType == "VTX_A12W")
                {
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i + 1].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                else
                {
                    sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                }
                sw.WriteLine("         \"Gain\", " + ArrayModel[i].Gain.ToString("F02", CultureInfo.InvariantCulture));
                // The ground-plate ids carry no signal, so they get "No Input" and, below, an
                // empty Internal Filter.
                if (ProdType == "VTX_A12_VT_GND" || ProdType == "VTX_B35_VT_GND" || ProdType == "VTX_B35G_VT_GND")
                {
                    sw.WriteLine("         \"Input Config\", \"No Input\"");
                }
                else
                {
                    sw.WriteLine("         \"Input Config\", \"InputConfig\"");
                }
                sw.WriteLine("            \"Inputs\", 1");
                sw.WriteLine("               \"Input\"");
                // Both the subwoofer and speaker filters get the same prefix before the preset,
                // with underscores turned into spaces. Neither branch checks for null, so a unit
                // with no preset throws.
                if (ProductStore.IsSubwoofer(ArrayModel[i]) == true)
                {
                    String id = ArrayModel[i].Preset;
                    id = id.Replace('_', ' ');
                    sw.WriteLine("                  \"Internal Filter\", \"VTX " + id + "\"");
                }
                else if (ProdType == "VTX_A12_VT_GND" || ProdType == "VTX_B35_VT_GND" || ProdType == "VTX_B35G_VT_GND")
                {
                    sw.WriteLine("                  \"Internal Filter\", \"\"");
                }
                else
                {
                    String unitfilter = ArrayModel[i].Preset;
                    sw.WriteLine("                  \"Internal Filter\", \"VTX " + unitfilter.Replace('_', ' ') + "\"");
                }

                sw.WriteLine("                  \"External Filter\"");
                sw.WriteLine("                     \"GFB\"");
                sw.WriteLine("                     \"Format\", \"General Lspk\"");
                sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Bypass\", \"No\"");
                sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Invert Polarity\", \"No\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Filters\", 0");
            }
        }

        /// <summary>
        /// Flown writer for the A12 family. The frame text is built from the first unit's id, and
        /// one record is written for each index from 1 to SpeakersCount, with box names looked up
        /// in BoxesNames.
        /// </summary>
        private void WriteDataBlockA12()
        {
            int ElementCount = SpeakersCount();
            String sys = "VTX A12 B35";
            // Frame text is the id of ArrayModel.First with underscores turned into spaces. Any id
            // containing "MkII" is replaced by one fixed frame name instead.
            String prod = ArrayModel.First.ProductId.Replace('_', ' ');
            if (prod.Contains("MkII"))
            {
                prod = "VTX A12 AFMkII";
            }
            sw.WriteLine("\"Configuration\"");
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"" + sys + "\", \"LA\", 9.00, \"JBL Professional\"");
            sw.WriteLine("   \"Frame\", \"" + prod + "\"");
            sw.WriteLine("   \"Pinpoint Used\", \"No\"");
            sw.WriteLine("   \"Pinpoint\", 0");
            sw.WriteLine("   \"Angle\", 0.00");
            sw.WriteLine("   \"Elements\", " + ElementCount.ToString());


            for (int i = 1; i <= ElementCount; i++)
            {
                sw.WriteLine("      \"Element\"");
                // Throws KeyNotFoundException for any unit in the range whose id is not in
                // BoxesNames. WriteXglcFile reports that as false.
                sw.WriteLine("         \"Box Type\", \"" + BoxesNames[ArrayModel[i].ProductId] + "\"");
                sw.WriteLine("         \"Connecting Angle\", " + ArrayModel[i].AngleLabel.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("         \"Gain\", " + ArrayModel[i].Gain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("         \"Input Config\", \"InputConfig\"");
                sw.WriteLine("            \"Inputs\", 1");
                sw.WriteLine("               \"Input\"");
                // The filter is the prefix plus the preset with underscores turned into spaces,
                // for subwoofers as well as speakers. A null preset throws here.
                sw.WriteLine("                  \"Internal Filter\", \"VTX " + ArrayModel[i].Preset.Replace('_', ' ') + "\"");
                //
                // Add the external filter here
                //
                sw.WriteLine("                  \"External Filter\"");
                sw.WriteLine("                     \"GFB\"");
                sw.WriteLine("                     \"Format\", \"General Lspk\"");
                sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Bypass\", \"No\"");
                sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
                sw.WriteLine("                     \"Invert Polarity\", \"No\"");
                sw.WriteLine("");
                sw.WriteLine("                     \"Filters\", 0");
            }
        }

        /// <summary>
        /// Fixed record for the base plate in A6 ground stacks. Its input is "Dummy" and its
        /// internal filter is empty, and its external gain and delay are always 0.00 rather than
        /// the array values.
        /// </summary>
        private void WriteA6_BP()
        {
            sw.WriteLine("      \"Element\"");
            sw.WriteLine("         \"Box Type\", \"Coupling-Frame\"");
            sw.WriteLine("         \"Connecting Angle\", 0.00");
            // The element gain here is written with one decimal, while the model-driven elements
            // use F02 and get two.
            sw.WriteLine("         \"Gain\", 0.0");
            sw.WriteLine("         \"Input Config\", \"Dummy\"");
            sw.WriteLine("            \"Inputs\", 1");
            sw.WriteLine("               \"Input\"");
            sw.WriteLine("                  \"Internal Filter\", \"\"");
            //
            // Add the external filter here
            //
            sw.WriteLine("                  \"External Filter\"");
            sw.WriteLine("                     \"GFB\"");
            sw.WriteLine("                     \"Format\", \"General Lspk\"");
            sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Bypass\", \"No\"");
            sw.WriteLine("                     \"Gain\", 0.00");
            sw.WriteLine("                     \"Delay\", 0.00");
            sw.WriteLine("                     \"Invert Polarity\", \"No\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Filters\", 0");
        }

        /// <summary>
        /// Fixed record for the base plate in A8 ground stacks. Unlike the A6 version it uses the
        /// normal input config with a "Mute" filter, and its external gain and delay are zero.
        /// </summary>
        private void WriteA8_BP()
        {
            sw.WriteLine("      \"Element\"");
            sw.WriteLine("         \"Box Type\", \"A8 BP\"");
            sw.WriteLine("         \"Connecting Angle\", 0.00");
            sw.WriteLine("         \"Gain\", 0.0");
            sw.WriteLine("         \"Input Config\", \"InputConfig\"");
            sw.WriteLine("            \"Inputs\", 1");
            sw.WriteLine("               \"Input\"");
            sw.WriteLine("                  \"Internal Filter\", \"Mute\"");
            ///
            // Add the external filter here
            ///
            sw.WriteLine("                  \"External Filter\"");
            sw.WriteLine("                     \"GFB\"");
            sw.WriteLine("                     \"Format\", \"General Lspk\"");
            sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Bypass\", \"No\"");
            sw.WriteLine("                     \"Gain\", 0.00");
            sw.WriteLine("                     \"Delay\", 0.00");
            sw.WriteLine("                     \"Invert Polarity\", \"No\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Filters\", 0");
        }

        /// <summary>
        /// Fixed record for the base plate in A12 ground stacks. It combines "No Input" with a
        /// "Mute" filter, and its external gain and delay are zero.
        /// </summary>
        private void WriteA12_BP()
        {
            sw.WriteLine("      \"Element\"");
            sw.WriteLine("         \"Box Type\", \"VTX A12 BASE PLATE\"");
            sw.WriteLine("         \"Connecting Angle\", 0.00");
            sw.WriteLine("         \"Gain\", 0.0");
            sw.WriteLine("         \"Input Config\", \"No Input\"");
            sw.WriteLine("            \"Inputs\", 1");
            sw.WriteLine("               \"Input\"");
            sw.WriteLine("                  \"Internal Filter\", \"Mute\"");
            ///
            // Add the external filter here
            ///
            sw.WriteLine("                  \"External Filter\"");
            sw.WriteLine("                     \"GFB\"");
            sw.WriteLine("                     \"Format\", \"General Lspk\"");
            sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Bypass\", \"No\"");
            sw.WriteLine("                     \"Gain\", 0.00");
            sw.WriteLine("                     \"Delay\", 0.00");
            sw.WriteLine("                     \"Invert Polarity\", \"No\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Filters\", 0");

        }

        /// <summary>
        /// Writes a one-element configuration for this family. Only the system name comes from the
        /// model, from the unit at index 1; the box type and input config are fixed, and the
        /// external filter carries the array gain and delay.
        /// </summary>
        private void WriteDataBlockF()
        {
            String first = ArrayModel[1].ProductId;

            // The unit at index 1 must be a SystemsNames key, so a subwoofer or accessory at that
            // position makes the lookup throw and the export fails.
            String sys = SystemsNames[first];

            sw.WriteLine("\"Configuration\"");
            // Unlike the array writers, this block has no Frame, Pinpoint or per-element angle
            // lines, and no trailing blank line.
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"keySimpleLsp\", \"LS\", 1.00, \"JBL Professional\"");
            sw.WriteLine("   \"Angle\", 0.00");
            sw.WriteLine("   \"Elements\", 1");

            sw.WriteLine("      \"Element\"");
            sw.WriteLine("         \"Box Type\", \"keySpeakerBox\"");
            sw.WriteLine("         \"Gain\", 0.0");
            sw.WriteLine("         \"Input Config\", \"InputConfigA\"");
            sw.WriteLine("            \"Inputs\", 1");
            sw.WriteLine("               \"Input\"");

            sw.WriteLine("                  \"Internal Filter\", \"\"");
            sw.WriteLine("                  \"External Filter\"");
            sw.WriteLine("                     \"GFB\"");
            sw.WriteLine("                     \"Format\", \"General Lspk\"");
            sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Bypass\", \"No\"");
            sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
            sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
            sw.WriteLine("                     \"Invert Polarity\", \"No\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Filters\", 0");
        }

        /// <summary>
        /// Writes the whole array as one cluster element named after the box name of the unit at
        /// index 1. The input config depends on that name and on HornOrientation.
        /// </summary>
        private void WriteDataBlockAC()
        {
            String sys = "AE Compact";
            String first = BoxesNames[ArrayModel[1].ProductId];
            sw.WriteLine("\"Configuration\"");
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"AECompact\", \"CL\", 2.0, \"JBL Professional\"");
            sw.WriteLine("   \"Cluster\", \"" + first + "\"");
            sw.WriteLine("   \"Angle\", 0.00");
            sw.WriteLine("   \"Elements\", 1");
            sw.WriteLine("      \"Element\"");
            sw.WriteLine("         \"Box Type\", \"" + first + "\"");
            sw.WriteLine("         \"Gain\", 0.0");
            // Box names containing either tested substring pick a config from HornOrientation:
            // "InputConfigNW" when rotated and "InputConfigWN" otherwise. All other box names get
            // "InputConfigA".
            if (first.Contains("AC18") || first.Contains("AC28"))
            {
                if (ArrayModel.HornOrientation == CommonSgfEnums.HornOrientation.Rotated)
                {
                    sw.WriteLine("         \"Input Config\", \"InputConfigNW\"");
                }
                else
                {
                    sw.WriteLine("         \"Input Config\", \"InputConfigWN\"");
                }
            }
            else { sw.WriteLine("         \"Input Config\", \"InputConfigA\""); }
            sw.WriteLine("            \"Inputs\", 1");
            sw.WriteLine("               \"Input\"");

            // The internal filter is fixed, so unit presets and per-unit gains in the model do not
            // affect this output.
            sw.WriteLine("                  \"Internal Filter\", \"keyFilterDef1\"");
            sw.WriteLine("                  \"External Filter\"");
            sw.WriteLine("                     \"GFB\"");
            sw.WriteLine("                     \"Format\", \"General Lspk\"");
            sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Bypass\", \"No\"");
            sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
            sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
            sw.WriteLine("                     \"Invert Polarity\", \"No\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Filters\", 0");
        }

        /// <summary>
        /// Writes a single cluster element for this family. The box name of the unit at index 1
        /// picks the input config, and that unit's Preset is mapped to a short filter name.
        /// </summary>
        private void WriteDataBlockSRX_PS()
        {
            String sys = "SRX900 Point Source";
            String first = BoxesNames[ArrayModel[1].ProductId];
            sw.WriteLine("\"Configuration\"");
            sw.WriteLine("   \"Used System\", \"" + sys + "\", \"SRX900PS\", \"CL\", 1.0, \"JBL Professional\"");
            sw.WriteLine("   \"Cluster\", \"" + first + "\"");
            sw.WriteLine("   \"Angle\", 0.00");
            sw.WriteLine("   \"Elements\", 1");
            sw.WriteLine("      \"Element\"");
            sw.WriteLine("         \"Box Type\", \"" + first + "\"");
            sw.WriteLine("         \"Gain\", 0.00");
            // Both strings start empty. If the box name or the preset matches none of the cases
            // below, an empty input config or filter is written rather than an exception thrown.
            String output = "";
            String internalFilter = "";
            if (first == "SRX912M")
            {
                output = "SRX912M";
                if (ArrayModel[1].Preset == "SRX912M")
                {
                    internalFilter = "912M";
                }
                else if (ArrayModel[1].Preset == "SRX912M_80")
                {
                    internalFilter = "912M 80";
                }
                else if (ArrayModel[1].Preset == "SRX912M_MON")
                {
                    internalFilter = "912M MON";
                }
                else if (ArrayModel[1].Preset == "SRX912M_MON_80")
                {
                    internalFilter = "912M MON 80";
                }
            }
            else if (first == "SRX915M")
            {
                // Only this model's input config depends on HornOrientation, which picks between
                // the two coverage strings.
                if (ArrayModel.HornOrientation == CommonSgfEnums.HornOrientation.Rotated)
                {
                    output = "SRX915M 60x90";
                }
                else
                {
                    output = "SRX915M 90x60";
                }
                // Each preset maps by exact match. For example, a preset of "SRX915M_MON_80" gives
                // the filter "915M MON 80", and anything unlisted leaves the filter empty.
                if (ArrayModel[1].Preset == "SRX915M")
                {
                    internalFilter = "915M";
                }
                else if (ArrayModel[1].Preset == "SRX915M_80")
                {
                    internalFilter = "915M 80";
                }
                else if (ArrayModel[1].Preset == "SRX915M_MON")
                {
                    internalFilter = "915M MON";
                }
                else if (ArrayModel[1].Preset == "SRX915M_MON_80")
                {
                    internalFilter = "915M MON 80";
                }
            }
            else if (first == "SRX922")
            {
                output = "SRX922";
                if (ArrayModel[1].Preset == "SRX922")
                {
                    internalFilter = "922";
                }
                else if (ArrayModel[1].Preset == "SRX922_80")
                {
                    internalFilter = "922 80";
                }
            }

            // The input config written is the output string chosen above, taken from the box name
            // and, for one model, from HornOrientation.
            sw.WriteLine("         \"Input Config\", \"" + output + "\"");

            sw.WriteLine("            \"Inputs\", 1");
            sw.WriteLine("               \"Input\"");

            sw.WriteLine("                  \"Internal Filter\", \"" + internalFilter + "\"");
            sw.WriteLine("                  \"External Filter\"");
            sw.WriteLine("                     \"GFB\"");
            sw.WriteLine("                     \"Format\", \"General Lspk\"");
            sw.WriteLine("                     \"FormatVersion\", \"1.0\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Bypass\", \"No\"");
            sw.WriteLine("                     \"Gain\", " + ArrayGain.ToString("F02", CultureInfo.InvariantCulture));
            sw.WriteLine("                     \"Delay\", " + ArrayDelay.ToString("F02", CultureInfo.InvariantCulture));
            sw.WriteLine("                     \"Invert Polarity\", \"No\"");
            sw.WriteLine("");
            sw.WriteLine("                     \"Filters\", 0");
            // Unlike the other cluster writer, this one ends with a blank line after the last
            // element.
            sw.WriteLine("");
        }
    }
}
