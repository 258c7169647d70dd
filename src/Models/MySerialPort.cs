/*
 * Wraps System.IO.Ports.SerialPort: lists port names, applies settings, and turns exceptions from
 * open, read, write and close into a false return. The caller owns the SerialPort and configures
 * it before opening.
 */
using System.IO.Ports;

namespace GCS.Models
{
	public class MySerialPort
	{
		public string[] SerialPort_Scan()
		{
			//取得可用的Serial Port清單
			return SerialPort.GetPortNames();
		}
		/// <summary>
		/// parity and stopBits are cast straight to the Parity and StopBits enums, so callers must
		/// pass those enums' numeric values.
		/// </summary>
		public void SerialPort_Config(SerialPort comPort, string com, int baudRate, int parity, int dataBits, int stopBits)
		{
			comPort.PortName = com;
			comPort.BaudRate = baudRate;
			comPort.Parity = (Parity)parity;
			comPort.DataBits = dataBits;
			comPort.StopBits = (StopBits)stopBits;
		}
		public bool SerialPort_Open(SerialPort comPort)
		{
			try
			{
				comPort.Open();
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// true only means Read did not throw. The byte count Read returns is discarded, so fewer
		/// than count bytes may have arrived.
		/// </summary>
		public bool SerialPort_Read(SerialPort comPort, byte[] buffer, int offset, int count)
		{
			try
			{
				comPort.Read(buffer, offset, count);
				return true;
			}
			catch
			{
				return false;
			}
		}
		public bool SerialPort_Write(SerialPort comPort, byte[] buffer, int offset, int count)
		{
			try
			{
				comPort.Write(buffer, offset, count);
				return true;
			}
			catch
			{
				return false;
			}
		}
		public bool SerialPort_Close(SerialPort comPort)
		{
			try
			{
				comPort.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
