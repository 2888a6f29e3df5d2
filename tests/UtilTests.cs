/*
 * Checks the zip helper, the XML-backed persistent dictionary and the property descriptors that
 * take their texts from a resource table. The zip tests build files in a new folder, zip and unzip
 * them, and check contents, entry lookup, filtering and refusal of an entry that points outside
 * the target. The dictionary test reads values back through new instances, to tell saved data from
 * data held only in memory.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Zenvarel.General.Util;
using Zenvarel.General.Util.Zip;

namespace Tests
{
    public class UtilTests
    {
        [Fact]
        public void ZipsFolderUnzipsAllAndExtractsOneEntry()
        {
            string sDir = TestSupport.NewDir("zip");
            string sSrc = Path.Combine(sDir, "src");
            Directory.CreateDirectory(Path.Combine(sSrc, "sub", "deep"));
            File.WriteAllText(Path.Combine(sSrc, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(sSrc, "sub", "deep", "b.log"), "beta");

            string sZip = Path.Combine(sDir, "out", "all.zip");
            // Neither the "out" folder nor the "unzipped" folder exists beforehand, so the helper
            // has to create the target folders itself.
            ZipHelper.ZipDir(sZip, sSrc, true);
            ZipHelper.UnzipAll(sZip, Path.Combine(sDir, "unzipped"));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(sDir, "unzipped", "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(sDir, "unzipped", "sub", "deep", "b.log")));

            string sOne = Path.Combine(sDir, "one", "b.log");
            // The entry is found by a name given in capitals with forward slashes, and the "one"
            // folder for the output does not exist yet.
            Assert.True(ZipHelper.GetSingleFileFromZip(sZip, "SUB/DEEP/B.LOG", sOne));
            Assert.Equal("beta", File.ReadAllText(sOne));
            // A bare name lands in the current folder.
            Assert.True(ZipHelper.GetSingleFileFromZip(sZip, "a.txt", "zip-bare-a.txt"));
            // The file is deleted right after the check so it does not stay in the current folder.
            Assert.True(File.Exists("zip-bare-a.txt"));
            File.Delete("zip-bare-a.txt");

            string sFiltered = Path.Combine(sDir, "filtered.zip");
            // The filter gets each name and returns false for names ending in .log, so b.log is
            // left out of the zip.
            ZipHelper.ZipDir(sFiltered, sSrc, true, delegate(string sName) { return !sName.EndsWith(".log"); });
            Assert.True(ZipHelper.GetSingleFileFromZip(sFiltered, "a.txt", Path.Combine(sDir, "f", "a.txt")));
            // Asking for an entry the zip does not hold returns false rather than throwing.
            Assert.False(ZipHelper.GetSingleFileFromZip(sFiltered, "sub/deep/b.log", Path.Combine(sDir, "f", "b.log")));
        }

        [Fact]
        public void UnzipRefusesEntryOutsideTarget()
        {
            string sDir = TestSupport.NewDir("zipslip");
            string sZip = Path.Combine(sDir, "evil.zip");
            // The zip is built directly with SharpZipLib so it can hold the entry "../evil.txt",
            // which would resolve one level above the target folder.
            using (ZipOutputStream zipOut = new ZipOutputStream(File.Create(sZip)))
            {
                zipOut.PutNextEntry(new ZipEntry("../evil.txt"));
                zipOut.Write(new byte[] { 1 }, 0, 1);
            }
            // UnzipAll must throw IOException for such an entry, and no evil.txt may appear beside
            // the target.
            Assert.Throws<IOException>(() => ZipHelper.UnzipAll(sZip, Path.Combine(sDir, "target")));
            Assert.False(File.Exists(Path.Combine(sDir, "evil.txt")));
        }

        [Fact]
        public void PersistentDictionaryKeepsValuesAndBatchesSaves()
        {
            // A bare name is saved in the current folder.
            string sName = "pd-" + Guid.NewGuid().ToString("N");
            PersistentDictionary dict = new PersistentDictionary(sName);
            dict["speed"] = "12";
            // A single assignment is saved at once. The file is the name plus ".xml", and a new
            // instance opened with that full name reads the same value.
            Assert.Equal("12", new PersistentDictionary(sName + ".xml")["speed"]);

            // Between BeginUpdate and EndUpdate, assignments are held back. A fresh instance still
            // reads 12 until EndUpdate writes both values.
            dict.BeginUpdate();
            dict["speed"] = "13";
            dict["mode"] = "auto";
            Assert.Equal("12", new PersistentDictionary(sName)["speed"]);
            dict.EndUpdate();
            PersistentDictionary reread = new PersistentDictionary(sName);
            Assert.Equal("13", reread["speed"]);
            Assert.Equal("auto", reread["mode"]);
            // A second EndUpdate without a matching BeginUpdate throws ArgumentException.
            Assert.Throws<ArgumentException>(() => dict.EndUpdate());
            File.Delete(sName + ".xml");
        }

        [Fact]
        public void PropertyDescriptorsTakeTextsFromResourceTable()
        {
            // The texts for "Speed" come from the resource table Tests.Descriptors in the assembly
            // of the given type. The category comes from the argument "Drive", not from the table.
            DynamicGlobalizedPropertyDescriptor held = new DynamicGlobalizedPropertyDescriptor("Speed", 5, "Drive", typeof(int), false, false, typeof(UtilTests), "Tests.Descriptors");
            Assert.Equal("Injection speed", held.DisplayName);
            Assert.Equal("Speed of the screw", held.Description);
            Assert.Equal("Drive", held.Category);

            object stored = null;
            // The value lives in the two delegates: the setter gets the property name and the
            // value, and the getter gets the property name.
            DynamicDelegateGlobalizedPropertyDescriptor delegated = new DynamicDelegateGlobalizedPropertyDescriptor("Unknown",
                delegate(string sKey, object value) { stored = sKey + "=" + value; }, delegate(string sKey) { return sKey; },
                "Drive", typeof(string), false, false, typeof(UtilTests), "Tests.Descriptors");
            // Without an entry in the table the property name stands for both texts.
            Assert.Equal("Unknown", delegated.DisplayName);
            Assert.Equal("Unknown", delegated.Description);
            Assert.Equal("Drive", delegated.Category);
            // With SetValue(null, 7) the setter receives "Unknown" and 7, so stored becomes
            // "Unknown=7".
            delegated.SetValue(null, 7);
            Assert.Equal("Unknown=7", stored);
            // GetValue hands back what the getter delegate returns for the name, here the name
            // itself.
            Assert.Equal("Unknown", delegated.GetValue(null));
        }
    }
}
