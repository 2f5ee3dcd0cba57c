/*
 * Wraps the shared media picker for picking or taking a photo and converts each result into a
 * MediaDetail. A null result from the picker is passed back as null. A result without an error
 * code becomes a full MediaDetail with path, stream, album path and original file name. A result
 * with an error code becomes a MediaDetail holding only that code.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GalbeRio.Common.Models.MediaPicker;
using GalbeRio.Interfaces;

namespace GalbeRio.Droid.DependencyService
{
	public class ImageProviderService : IImageProviderService
	{
		public ImageProviderService()
		{
		
		}
		public bool IsPickPhotoSupported() => MediaPicker.MediaPicker.Current.IsPickPhotoSupported;
		public bool IsTakePhotoSupported() => MediaPicker.MediaPicker.Current.IsTakePhotoSupported;
		public async Task<MediaDetail> PickPhotoAsync(PickMediaOptions mediaOptions = default(PickMediaOptions), CancellationToken token = default(CancellationToken))
		{
			var media = await MediaPicker.MediaPicker.Current.PickPhotoAsync(mediaOptions, token);
			// Three outcomes: no media gives null, no error code gives the full detail, and
			// otherwise only the error value is kept.
			if (media == null)
				return null;
			else if (media.ErrorCode == null)
				return new MediaDetail(media.Path,
					media.GetStream(), media.AlbumPath,
					media.OriginalFilename,
					media.ErrorCode);
			else		
				return new MediaDetail(media.ErrorCode.Value);
		}
	
		public async Task<MediaDetail> TakePhotoAsync(StoreCameraMediaOptions cameraMediaOptions = default(StoreCameraMediaOptions), CancellationToken token = default(CancellationToken))
		{
			// Uses the same three-way mapping as PickPhotoAsync for camera captures.
			var media = await MediaPicker.MediaPicker.Current.TakePhotoAsync(cameraMediaOptions, token);
			if (media == null)
				return null;
			else if (media.ErrorCode == null)
				return new MediaDetail(media.Path,
					media.GetStream(), media.AlbumPath,
					media.OriginalFilename,
					media.ErrorCode);
			else
				return new MediaDetail(media.ErrorCode.Value);
		}

	}
}
