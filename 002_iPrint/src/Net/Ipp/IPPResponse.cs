/*
 * Parses an IPP reply from an HTTP response and copies its attributes into printer, driver and
 * print-job objects. Deserialize reads the header, then groups of attributes up to the end
 * delimiter, and streams any bytes after that delimiter into a temporary file whose paths it
 * keeps. IppPopulatePrinter and IppPopulatePrintJob then walk AttributeGroup by attribute name.
 * The printer path hands the support-file attribute to IppPopulateDriverInfo, which prefers the
 * downloaded file over the text it is given. AttributeGroup is null after a failed parse, and the
 * populate and lookup methods iterate it without checking.
 */
using iPrint.Print;
using iPrint.Print.Ipp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;

namespace iPrint.Net.Ipp
{
  internal class IPPResponse
  {
    private short Version;

    private short _statusCode;

    private uint RequestID;

    /// <summary>
    /// Groups are kept in the order they appear in the body.
    /// </summary>
    internal List<AttributeSet> AttributeGroup;

    /// <summary>
    /// The directory and file paths are set only when data follows the attribute section. A
    /// non-empty file path makes IppPopulateDriverInfo use the downloaded package.
    /// </summary>
    internal string AttachmentDataDir;

    internal string AttachmentDataFile;

    internal short StatusCode
    {
      get
      {
        return this._statusCode;
      }
    }

    /// <summary>
    /// On any exception this returns a response holding only the header values read so far, with
    /// AttributeGroup null and no attachment paths.
    /// </summary>
    internal static IPPResponse Deserialize(HttpWebResponse httpWebResponse)
    {
      IPPResponse ippResponse = new IPPResponse();
      FileStream fileStream = null;
      try
      {
        Stream responseStream = httpWebResponse.GetResponseStream();
        using (iPrintBinaryReader reader = new iPrintBinaryReader(responseStream))
        {
          // The header is read in wire order: version, status code, request id. Tagged attributes
          // follow.
          ippResponse.Version = reader.ReadInt16();
          ippResponse._statusCode = reader.ReadInt16();
          ippResponse.RequestID = (uint)reader.ReadInt32();
          ippResponse.AttributeGroup = new List<AttributeSet>();
          AttributeSet attributeSet = null;
          Attribute attribute = null;
          while (true)
          {
            byte tag = reader.ReadByte();
            // IPP reserves tag values 0 through 15 for delimiters, which open a new group or end
            // the attribute section. Larger values are value tags that start an attribute.
            if (tag <= 15)
            {
              // The group being filled is committed only when the next delimiter arrives, so the
              // last group is added just before the loop exits.
              if (attributeSet != null)
              {
                ippResponse.AttributeGroup.Add(attributeSet);
              }
              // This delimiter closes the attribute section, and everything after it is treated as
              // attached data.
              if (tag == (byte)DelimiterTag.NO_VALUE_TAG)
              {
                break;
              }
              attributeSet = new AttributeSet((DelimiterTag)tag);
            }
            else
            {
              short nameLength = reader.ReadInt16();
              // A zero name length marks an additional value of the previous attribute, so the
              // value is appended to that attribute rather than starting a new one.
              if (nameLength != 0)
              {
                string name = reader.ReadString(nameLength);
                attribute = new Attribute((ValueTag)tag, name);
                attributeSet.Add(attribute);
              }
              short valueLength = reader.ReadInt16();
              byte[] value = reader.ReadBytes(valueLength);
              attribute.AddValue(new IPPValue(value));
            }
          }
          // The remaining bytes are copied in 4096-byte chunks. The file is created on the first
          // non-empty read, so a body without trailing data leaves both attachment paths null.
          byte[] buffer = new byte[4096];
          while (true)
          {
            int bytesRead = reader.Read(buffer, 0, buffer.Length);
            if (bytesRead == 0)
            {
              break;
            }
            if (fileStream == null)
            {
              DateTime now = DateTime.Now;
              // For example, minute 5, second 30 and millisecond 250 give "051E00FA.TMP". The name
              // is appended to DriverTempDir with no separator inserted.
              string dirName = string.Format("{0:X2}{1:X2}{2:X4}.TMP", now.Minute, now.Second, now.Millisecond);
              ippResponse.AttachmentDataDir = Globals.commonConfig.DriverTempDir + dirName;
              Directory.CreateDirectory(ippResponse.AttachmentDataDir);
              ippResponse.AttachmentDataFile = ippResponse.AttachmentDataDir + "\\download.fil";
              fileStream = new FileStream(ippResponse.AttachmentDataFile, FileMode.Create);
            }
            fileStream.Write(buffer, 0, bytesRead);
            fileStream.Flush();
          }
          if (fileStream != null)
          {
            fileStream.Close();
            fileStream.Dispose();
          }
        }
        
        return ippResponse;
      }
      catch (Exception)
      {
        // This releases the file handle. The partial file and its directory are left on disk.
        if (fileStream != null)
        {
          fileStream.Close();
        }
        return new IPPResponse
        {
          Version = ippResponse.Version,
          _statusCode = ippResponse._statusCode,
          RequestID = ippResponse.RequestID,
          AttributeGroup = null
        };
      }
    }

    /// <summary>
    /// Each recognized name sets a field on printer.netInfo, and a later occurrence overwrites an
    /// earlier one. Unknown names are ignored, and most cases read only the first value.
    /// </summary>
    internal iResult IppPopulatePrinter(IPPPrinter printer)
    {
      foreach (AttributeSet attributeSet in AttributeGroup)
      {
        foreach (Attribute attribute in attributeSet.attributes)//each attribute
        {
          if (attribute.name != null)
          {
            switch (attribute.name)
            {
            case "printer-state":
              printer.netInfo._printerState = attribute.First.GetInt16();
              // Inside the switch, continue moves on to the next attribute of the inner loop.
              continue;
            case "printer-state-reasons":
              printer.netInfo._printerStateReason = attribute.First.GetInt16();
              continue;
            case "printer-is-accepting-jobs":
              printer.netInfo._isAcceptingJobs = attribute.First.GetBool();
              // The check time, a Windows file time, is stamped only when this attribute is
              // present.
              printer.netInfo._lastStatusCheckTime = DateTime.Now.ToFileTime();
              continue;
            case "gateway-command":
              printer.netInfo._gatewayCommand = attribute.First.GetString();
              continue;
            case "printer-uri":
              printer.netInfo._sPrinterUri = attribute.First.GetString();
              printer.netInfo.ippUri = new IppUri(printer.netInfo._sPrinterUri);
              continue;
            case "printer-make-and-model":
              printer.netInfo._printerMakeModel = attribute.First.GetString();
              continue;
            case "queued-job-count":
              printer.netInfo._jobCount = attribute.First.GetInt32();
              continue;
            case "printer-location":
              printer.netInfo._printerLocation = attribute.First.GetString();
              continue;
            case "printer-info":
              printer.netInfo._printerDescription = attribute.First.GetString();
              continue;
            case "user-rights":
              printer.netInfo._userRoleOnServer = attribute.First.GetInt32();
              continue;
            case "color-supported":
              printer.netInfo._colorSupported = attribute.First.GetBool();
              continue;
            case "sides-supported":
              // Duplex becomes true if any value contains "two-sided". It is never set to false
              // here, so an earlier true remains.
              foreach (IPPValue value in attribute.Values)
              {
                if (value.GetString().Contains("two-sided"))
                {
                  printer.netInfo._duplexSupported = true;
                }
              }
              continue;
            case "client-print-support-files-supported":
              // All values are joined as raw bytes and decoded as one text, which StreamReader
              // reads as UTF-8 unless a byte order mark indicates otherwise.
              using (MemoryStream memoryStream = new MemoryStream())
              {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                  foreach (IPPValue value in attribute.Values)
                  {
                    binaryWriter.Write(value.GetBytes());
                  }
                  memoryStream.Position = 0L;
                  using (StreamReader streamReader = new StreamReader(memoryStream))
                  {
                    this.IppPopulateDriverInfo(streamReader.ReadToEnd(), printer.netInfo.driverInfo);
                  }
                }
                continue;
              }
            }
          }
        }
      }
      // Walk-up is recomputed only when a gateway command arrived. The match needs the leading
      // space, so "X WALKUP" enables it but a bare "WALKUP" does not.
      if (!string.IsNullOrEmpty(printer.netInfo._gatewayCommand))
      {
        if (printer.netInfo._gatewayCommand.Contains(" WALKUP"))
        {
          printer.netInfo._isWalkupEnabled = true;
        }
        else
        {
          printer.netInfo._isWalkupEnabled = false;
        }
      }
      // RefreshStatus runs after every field has been assigned, so it sees the new values.
      printer.RefreshStatus();
      return iResult.N_SUCCESS;
    }

    /// <summary>
    /// A downloaded attachment takes precedence: when one exists, DriverInfoStr is not parsed at
    /// all.
    /// </summary>
    internal void IppPopulateDriverInfo(string DriverInfoStr, PrinterDriverInfo driverInfo)
    {
      if (!string.IsNullOrEmpty(AttachmentDataFile))
      {
        driverInfo._pkgFileAndPath = AttachmentDataFile;
        driverInfo._pkgDirectory = AttachmentDataDir;
      }
      else
      {
        string[] entries = DriverInfoStr.Split(new string[]{"<"}, StringSplitOptions.RemoveEmptyEntries);
        foreach (string entry in entries)
        {
          string[] keyAndValue = entry.Split(new char[]{'='}, 2);
          if (keyAndValue.Length < 2)
          {
            continue;
          }
          string key = keyAndValue[0].Trim();
          string value = keyAndValue[1].Trim();
          switch (key)
          {
          case "uri":
            driverInfo._driverUri = value;
            break;
          case "client-file-name":
            driverInfo._driverName = value;
            break;
          case "file-date-time":
            driverInfo._driverTimestamp = value;
            break;
          case "file-size":
            int driverSize;
            // A non-numeric size leaves the previous value unchanged.
            if (int.TryParse(value, out driverSize))
            {
              driverInfo._driverSize = driverSize;
            }
            break;
          // Each continue here proceeds to the next entry. A value matching none of the four names
          // sets COMPRESS_UNKNOWN.
          case "compression":
            if (value == "compress")
            {
              driverInfo._compression = IPPCompression.COMPRESS_COMPRESS;//compression : "compress"
              continue;
            }
            if (value == "deflate")
            {
              driverInfo._compression = IPPCompression.COMPRESS_DEFLATE;//compression : "deflate"
              continue;
            }
            if (value == "gzip")
            {
              driverInfo._compression = IPPCompression.COMPRESS_GZIP;//compression : "gzip"
              continue;
            }
            if (value == "none")
            {
              driverInfo._compression = IPPCompression.COMPRESS_NONE;//compression : "none"
              continue;
            }
            driverInfo._compression = IPPCompression.COMPRESS_UNKNOWN;
            break;
          // Any file-type other than the two known values resets the install type to
          // INSTALL_TYPE_NONE.
          case "file-type":
            if (value == "printer-driver")
            {
              driverInfo._installType = IPPInstallType.INSTALL_TYPE_PRINTER_DRIVER;//file-type : "printer-driver"
              continue;
            }
            if (value == "driver-profile")
            {
              driverInfo._installType = IPPInstallType.INSTALL_TYPE_DRIVER_PROFILE;//file-type : "driver-profile"
              continue;
            }
            driverInfo._installType = IPPInstallType.INSTALL_TYPE_NONE;
            break;
          case "profile-name":
            driverInfo._profileName = value;
            break;
          case "profile-time":
            driverInfo._profileTimestamp = value;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Copies job-uri, job-id, job-state and job-state-reasons from any group into printJob, using
    /// the first value of each. A name that appears twice keeps its last value.
    /// </summary>
    internal iResult IppPopulatePrintJob(IPPPrintJob printJob)
    {
      foreach (AttributeSet attributeSet in AttributeGroup)
      {
        foreach (Attribute attribute in attributeSet.attributes)
        {
          string name = attribute.name;
          if (name != null)
          {
            if (name != "job-uri")
            {
              if (name != "job-id")
              {
                if (name != "job-state")
                {
                  if (name == "job-state-reasons")
                  {
                    printJob.JobStateReason = attribute.First.GetString();
                  }
                }
                else
                {
                  printJob.JobState = attribute.First.GetInt32();
                }
              }
              else
              {
                printJob.JobId = attribute.First.GetInt32();
              }
            }
            else
            {
              printJob.JobUri = attribute.First.GetString();
            }
          }
        }
      }
      return iResult.N_SUCCESS;
    }

    /// <summary>
    /// Behaves exactly like Deserialize, including the header-only response on failure.
    /// </summary>
    public static IPPResponse ParseResponse(HttpWebResponse httpWebResponse)
    {
      IPPResponse result = IPPResponse.Deserialize(httpWebResponse);
      return result;
    }

    /// <summary>
    /// Searches the groups in order and returns the raw bytes of the first value of the first
    /// attribute whose name matches exactly, or null when none matches.
    /// </summary>
    public byte[] FindAttributeValue(string attributeName)
    {
      foreach (AttributeSet attributeSet in this.AttributeGroup)
      {
        foreach (Attribute attribute in attributeSet.attributes)
        {
          if (attribute.name.Equals(attributeName))
          {
            byte[] result = attribute.First.GetBytes();
            return result;
          }
        }
      }
      return null;
    }
  }
}
