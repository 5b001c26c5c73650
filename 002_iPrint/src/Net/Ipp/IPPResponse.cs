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

    private uint RequesID;

    internal List<AttributeSet> AttributeGroup;

    internal string AttachmentDataDir;

    internal string AttachmentDataFile;

    internal short StatusCode
    {
      get
      {
        return this._statusCode;
      }
    }

    internal static IPPResponse Desserialize(HttpWebResponse httpWebResponse)
    {
      IPPResponse iPPResponse = new IPPResponse();
      FileStream fileStream = null;
      try
      {
        Stream responseStream = httpWebResponse.GetResponseStream();
        using (iPrintBinaryReader iPrintBinaryReader = new iPrintBinaryReader(responseStream))
        {
          iPPResponse.Version = iPrintBinaryReader.ReadInt16();
          IPPResponse iPPResponse2 = iPPResponse;
          iPPResponse2._statusCode = iPrintBinaryReader.ReadInt16();
          iPPResponse.RequesID = (uint)iPrintBinaryReader.ReadInt32();
          iPPResponse.AttributeGroup = new List<AttributeSet>();
          AttributeSet attributeSet = null;
          Attribute attribute = null;
          while (true)
          {
            byte b = iPrintBinaryReader.ReadByte();
            if (b <= 15)
            {
              if (attributeSet != null)
              {
                iPPResponse.AttributeGroup.Add(attributeSet);
              }
              if (b == 3)
              {
                break;
              }
              attributeSet = new AttributeSet((DelimiterTag)b);
            }
            else
            {
              short num = iPrintBinaryReader.ReadInt16();
              if (num != 0)
              {
                string name = iPrintBinaryReader.ReadString(num);
                attribute = new Attribute((ValueTag)b, name);
                attributeSet.Add(attribute);
              }
              short count = iPrintBinaryReader.ReadInt16();
              byte[] value = iPrintBinaryReader.ReadBytes(count);
              IPPValue value2 = new IPPValue(value);
              attribute.AddValue(value2);
            }
          }
          byte[] buffer = new byte[4096];
          while (true)
          {
            int num2 = iPrintBinaryReader.Read(buffer, 0, buffer.Length);
            if (num2 == 0)
            {
              break;
            }
            if (fileStream == null)
            {
              DateTime now = DateTime.Now;
              string str = string.Format("{0:X2}{1:X2}{2:X4}.TMP", now.Minute, now.Second, now.Millisecond);
              iPPResponse.AttachmentDataDir = Globals.commonConfig.DriverTempDir + str;
              Directory.CreateDirectory(iPPResponse.AttachmentDataDir);
              iPPResponse.AttachmentDataFile = iPPResponse.AttachmentDataDir + "\\download.fil";
              fileStream = new FileStream(iPPResponse.AttachmentDataFile, FileMode.Create);
            }
            fileStream.Write(buffer, 0, num2);
            fileStream.Flush();
          }
          if (fileStream != null)
          {
            fileStream.Close();
            fileStream.Dispose();
          }
        }
        
        return iPPResponse;
      }
      catch (Exception)
      {
        if (fileStream != null)
        {
          fileStream.Close();
        }
        return new IPPResponse
        {
          Version = iPPResponse.Version,
          _statusCode = iPPResponse._statusCode,
          RequesID = iPPResponse.RequesID,
          AttributeGroup = null
        };
      }
    }

    internal iResult IppPopulatePrinter(IPPPrinter printer)
    {
      foreach (AttributeSet attributeSet in AttributeGroup)
      {
        foreach (Attribute attribute in attributeSet.attributes)//each attribute
        {
          string name;
          if ((name = attribute.name) != null)
          {
            switch (name)
            {
            case "printer-state":
              printer.netInfo._printerState = attribute.First.GetInt16();
              continue;
            case "printer-state-reasons":
              printer.netInfo._printerStateReason = attribute.First.GetInt16();
              continue;
            case "printer-is-accepting-jobs":
              printer.netInfo._isAcceptingJobs = attribute.First.GetBool();
              printer.netInfo._lastStatusCheckTime = DateTime.Now.ToFileTime();
              continue;
            case "gateway-command":
              printer.netInfo._gatewayCommand = attribute.First.GetString();
              continue;
            case "printer-uri":
              printer.netInfo._sPrinterUri = attribute.First.GetString();
              IppUri ippUri = new IppUri(printer.netInfo._sPrinterUri);
              printer.netInfo.ippUri = ippUri;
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
              foreach (IPPValue value in attribute.Values)
              {
                string @string = value.GetString();
                if (@string.Contains("two-sided"))
                {
                  printer.netInfo._duplexSupported = true;
                }
              }
              continue;
            case "client-print-support-files-supported":
              using (MemoryStream memoryStream = new MemoryStream())
              {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                  foreach (IPPValue value2 in attribute.Values)
                  {
                    binaryWriter.Write(value2.GetBytes());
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
      printer.RefreshStatus();
      return iResult.N_SUCCESS;
    }

    internal void IppPopulateDriverInfo(string DriverInfoStr, PrinterDriverInfo driverInfo)
    {
      if (!string.IsNullOrEmpty(AttachmentDataFile))
      {
        driverInfo._pkgFileAndPath = AttachmentDataFile;
        driverInfo._pkgDirectory = AttachmentDataDir;
      }
      else
      {
        string[] array = DriverInfoStr.Split(new string[]{"<"}, StringSplitOptions.RemoveEmptyEntries);
        foreach (string text in array)
        {
          string[] array3 = text.Split(new char[]{'='}, 2);
          if (array3.Length < 2)
          {
            continue;
          }
          string text2 = array3[0].Trim();
          string text3 = array3[1].Trim();
          switch (text2)
          {
          case "uri":
            driverInfo._driverUri = text3;
            break;
          case "client-file-name":
            driverInfo._driverName = text3;
            break;
          case "file-date-time":
            driverInfo._driverTimestamp = text3;
            break;
          case "file-size":
            int driverSize;
            if (int.TryParse(text3, out driverSize))
            {
              driverInfo._driverSize = driverSize;
            }
            break;
          case "compression":
            string a;
            if ((a = text3) != null)
            {
              if (a == "compress")
              {
                driverInfo._compression = IPPCompression.COMPRESS_COMPRESS;//compression : "compress"
                continue;
              }
              if (a == "deflate")
              {
                driverInfo._compression = IPPCompression.COMPRESS_DEFLATE;//compression : "deflate"
                continue;
              }
              if (a == "gzip")
              {
                driverInfo._compression = IPPCompression.COMPRESS_GZIP;//compression : "gzip"
                continue;
              }
              if (a == "none")
              {
                driverInfo._compression = IPPCompression.COMPRESS_NONE;//compression : "none"
                continue;
              }
            }
            driverInfo._compression = IPPCompression.COMPRESS_UNKNOWN;
            break;
          case "file-type":
            string a2;
            if ((a2 = text3) != null)
            {
              if (a2 == "printer-driver")
              {
                driverInfo._installType = IPPInstallType.INSTALL_TYPE_PRINTER_DRIVER;//file-type : "printer-driver"
                continue;
              }
              if (a2 == "driver-profile")
              {
                driverInfo._installType = IPPInstallType.INSTALL_TYPE_DRIVER_PROFILE;//file-type : "driver-profile"
                continue;
              }
            }
            driverInfo._installType = IPPInstallType.INSTALL_TYPE_NONE;
            break;
          case "profile-name":
            driverInfo._profileName = text3;
            break;
          case "profile-time":
            driverInfo._profileTimestamp = text3;
            break;
          }
        }
      }
    }

    internal iResult IppPopulatePrintJob(IPPPrintJob printJob)
    {
      foreach (AttributeSet attributeSet in AttributeGroup)
      {
        foreach (Attribute attribute in attributeSet.attributes)
        {
          string name;
          if ((name = attribute.name) != null)
          {
            if (!(name == "job-uri"))
            {
              if (!(name == "job-id"))
              {
                if (!(name == "job-state"))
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

    public static IPPResponse ParseResponse(HttpWebResponse httpWebResponse)
    {
      IPPResponse result = IPPResponse.Desserialize(httpWebResponse);
      return result;
    }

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
