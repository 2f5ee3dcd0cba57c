/*
 * Saves document bytes and opens documents on Android. SaveAndView writes the stream into the
 * app's external files folder. It then starts the system create-document screen so the user can
 * pick a copy location. SaveData later writes the same bytes, kept in fileStream, to the stream it
 * is handed. It then raises SavingDocumentEventHandler with readablePath through SavingCallback.
 * SaveAndView must therefore run before SaveData. Open shows an existing file in a PDF viewer
 * through a FileProvider URI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Widget;
using AndroidX.Core.Content;
using Java.IO;
using GalbeRio.Common.Models;
using GalbeRio.Interfaces;

namespace GalbeRio.Droid.DependencyService
{
	public class PDFSaveAndOpen : IPDFSaveAndOpen
	{
		/// <summary>
		/// Local save path of the last SaveAndView call; SaveData reports it in the completion
		/// event.
		/// </summary>
		string readablePath = "";
		/// <summary>
		/// Bytes of the last document passed to SaveAndView, read again by WriteAsync.
		/// </summary>
		MemoryStream fileStream;
		public event EventHandler SavingDocumentEventHandler;
		public static PDFSaveAndOpen Instance { get; private set; }

		public PDFSaveAndOpen()
		{
			Initialize();
		}

		/// <summary>
		/// Only the first instance created becomes Instance; later instances leave it unchanged.
		/// </summary>
		public void Initialize()
		{
			if (Instance == null)
			{
				Instance = this;
			}
		}
		public void SavingCallback(string filePath, FileManagementStatus fileManagementStatus, string data)
		{
			var eventArgs = new FileManagementEventArgs()
			{
				FilePath = filePath,
				FileStatus = fileManagementStatus,
				Data = data
			};
			// Listeners receive a null sender and read the path, status and data from the event
			// arguments.
			SavingDocumentEventHandler?.Invoke(null, eventArgs);
		}


		public void Open(string filePath)
		{
			if (System.IO.File.Exists(filePath))
			{
				Context context = Application.Context;
				Java.IO.File file = new Java.IO.File(filePath);
				// The authority is the package name plus ".fileprovider" and must match a
				// FileProvider declared with that authority, or GetUriForFile throws.
				Android.Net.Uri path = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".fileprovider", file);

				try
				{
					Intent intent = new Intent(Intent.ActionView);
					intent.AddCategory(Intent.CategoryDefault);
					// Lets the viewer app read the content URI, which it could not open otherwise.
					intent.AddFlags(ActivityFlags.GrantReadUriPermission);
					intent.AddFlags(ActivityFlags.NewDocument | ActivityFlags.NewTask);
					intent.SetDataAndType(path, "application/pdf");
					context.StartActivity(intent);
				}
				catch (Exception)
				{
					// StartActivity throws when no app can handle the PDF intent, so the user is
					// told to install a viewer.
					Toast.MakeText(context, "To view the PDF, Please download a PDF viewer.", ToastLength.Long).Show();
				}
			}
		}

        public async Task SaveAndView(string fileName, MemoryStream stream, PDFOpenContext context, string filePath = "", bool isViewOnly = false)
        {
			// In view-only mode, only filePath is used; fileName and stream are ignored.
			if (isViewOnly)
			{
				Open(filePath);
			}
			else
			{
				await SaveAndView(fileName, stream, context);
			}
        }

		public async Task SaveAndView(string fileName, MemoryStream stream, PDFOpenContext context)
		{
			// The permission request is asynchronous, and the method continues saving without
			// waiting for the user's answer.
			if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(MainActivity.CurrentActivity, Android.Manifest.Permission.WriteExternalStorage)
			    != Permission.Granted)
			{
				AndroidX.Core.App.ActivityCompat.RequestPermissions(MainActivity.CurrentActivity, new String[]
				{
					Android.Manifest.Permission.WriteExternalStorage
				}, 1);
			}

			fileStream = stream;

			//** Get a path where we can save the PDF on Android.
			var root = MainActivity.CurrentActivity.GetExternalFilesDir(null);
			var localPath = System.IO.Path.Combine(root.AbsolutePath, fileName);
			readablePath = localPath;
			//delete document if it exists
			if (await ExistsAsync(localPath))
				await DeleteAsync(localPath);
			//save document data
			try
			{
				// ToArray copies the whole buffer whatever the stream's current position.
				// Exceptions from writing or starting the picker are swallowed.
				await WriteAllBytesAsync(localPath, stream.ToArray());
				//save to download
				var type = GetFileType(fileName);
				SavetoDownloadFolder(fileName, type);
			}
			catch (Exception ex)
			{
			}

		}
		public int HasInstalledPreviewers(string urlString)
		{
			// Blocks the caller on .Result until the package query finishes, then returns the
			// number of matching apps.
			var resolvedActivitiesList = Task.Run(async () =>
			{
				var fileType = GetFileType(urlString);
				//urlString is the absolute path of the saved document.
				Android.Content.Intent previewIntent = new Intent(Intent.ActionView);
				previewIntent.SetType(fileType);
				previewIntent.SetFlags(ActivityFlags.GrantWriteUriPermission);
				previewIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
				previewIntent.SetFlags(ActivityFlags.NewTask);
				//** Query the OS if the device has previewers installed that can preview this kind of document

				IList<ResolveInfo> resolvedActivities = await GetAvailablePreviewers(previewIntent);
				return resolvedActivities;
			}).Result;

			return resolvedActivitiesList.Count;
		}

		public void SaveData(Stream stream)
		{
			//** Manual call to save the PDF document to Android
			try
			{
				if (stream != null)
				{
					// The task is not awaited, so SaveData returns before writing finishes. The
					// completion callback fires on a background thread afterwards.
					var readBytes = Task.Run(async () =>
					{
						await WriteAsync(stream);
						stream.Close();
						SavingCallback(readablePath, FileManagementStatus.Completed, "");
					});
				}
			}
			catch (Exception ex)
			{
			}

		}

		public void SavetoDownloadFolder(string fileName, string type)
		{
			Intent intentResult = new Intent(Intent.ActionCreateDocument);
			intentResult.AddCategory(Intent.CategoryOpenable);
			intentResult.SetType(type);
			intentResult.PutExtra(Intent.ExtraTitle, fileName);
			// The chosen location comes back to the activity as a result tagged with
			// ACTIVITY_RESULT_SAVE_FILE.
			MainActivity.CurrentActivity.StartActivityForResult(intentResult, MainActivity.ACTIVITY_RESULT_SAVE_FILE);
		}

		public Intent PreviewIntent(string format)
		{
			Intent intent = new Intent(Intent.ActionView);
			intent.SetDataAndType(null, format);
			intent.SetFlags(ActivityFlags.GrantWriteUriPermission);
			intent.SetFlags(ActivityFlags.GrantReadUriPermission);
			intent.SetFlags(ActivityFlags.NewTask);
			return intent;
		}

		public string GetFileType(string filePath)
		{
			var ext = System.IO.Path.GetExtension(filePath);
			var format = "";
			switch (ext.ToLower())
			{
				case ".doc":
				case ".docx":
					format = "application/msword";
					break;
				case ".pdf":
					format = "application/pdf";
					break;
				case ".xls":
				case ".xlsx":
					format = "application/vnd.ms-excel";
					break;
				case ".jpg":
				case ".jpeg":
				case ".png":
					format = "image/jpeg";
					break;
				default:
					format = "*/*";
					break;
			}
			return format;
		}

		public static Task DeleteAsync(string path)
		{
			return Task.Run(() =>
			{
				System.IO.File.Delete(path);
			});
		}
		public static Task<bool> ExistsAsync(string path)
		{
			return Task.Run(() =>
			{
				return System.IO.File.Exists(path);
			});
		}

		public static Task WriteAllBytesAsync(string path, byte[] byteArray)
		{
			return Task.Run(() =>
			{
				System.IO.File.WriteAllBytes(path, byteArray);
			});
		}

		public Task WriteAsync(Stream stream)
		{
			return Task.Run(() =>
			{
				// Writes the bytes kept by SaveAndView, not anything read from the stream
				// argument.
				stream.Write(fileStream.ToArray());
			});
		}

		/// <summary>
		/// Get a list of available apps that can open this kind of file
		/// </summary>
		public Task<IList<ResolveInfo>> GetAvailablePreviewers(Intent intent)
		{
			return Task.Run(() =>
			{
				// MatchAll includes every matching activity in the query, not only the default
				// ones.
				var list = MainActivity.CurrentActivity.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchAll);
				return list;
			});
		}


	}
}
