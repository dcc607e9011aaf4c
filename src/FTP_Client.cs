/*
 * Downloads one file over FTP in binary, passive mode into the device's pictures folder, copying
 * the stream in 2048-byte chunks until the server reports the end of data.
 */
using System;
using System.IO;
using System.Net;
using Environment = System.Environment;

namespace Ixtetra{
	public class FTP_Client
	{
		public void DownloadFile(String userName, String password, String ftpSourceFilePath, String localDestinationFilePath)   
		{       
			int bytesRead = 0;         

			byte[] buffer = new byte[2048];         

			try         {   
				FtpWebRequest request = (FtpWebRequest) WebRequest.Create(ftpSourceFilePath);  
				request.KeepAlive = true;
				request.UsePassive = true; 
				request.UseBinary = true; 

				// The destination name is joined to the pictures folder, and FileMode.Create below
				// overwrites any file of the same name.
				string _pathDownload = Path.Combine(Environment.GetFolderPath (Environment.SpecialFolder.MyPictures), localDestinationFilePath);

				request.Credentials = new NetworkCredential(userName, password); 
				request.Method = WebRequestMethods.Ftp.DownloadFile;             

				using WebResponse response = request.GetResponse();
				using Stream reader = response.GetResponseStream();            
				using FileStream fileStream = new FileStream(_pathDownload, FileMode.Create);             

				while (true)             
				{               
					bytesRead = reader.Read(buffer, 0, buffer.Length);              

					// Read returns 0 only at the end of the stream.
					if (bytesRead == 0) 
						break;              

					fileStream.Write(buffer, 0, bytesRead);             
				}             
				fileStream.Close();         
				reader.Close();
			} catch (Exception ex) {    
				// Every exception ends here, so a failed download returns normally and the
				// caller's loop goes on.
				ex.ToString (); 
			}
		}      
	}
}
