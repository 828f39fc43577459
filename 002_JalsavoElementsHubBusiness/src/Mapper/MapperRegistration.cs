/*
 * Builds the application's single AutoMapper instance from six profiles and registers it as a DI
 * singleton. It then registers string-to-Point readers with TypeSerializationHelper for three type
 * names: a point, a list of points and an array of points. Each reader splits "x,y" strings and
 * rounds coordinates through ReadCoordinate; the writing direction throws NotSupportedException.
 */
using System.Drawing;
using System.Globalization;

using AutoMapper;

using Newtonsoft.Json;

using Jalsavo.DataVault.Entities.Base.Helpers;
using Jalsavo.ElementsHub.Business.Entities;
using Jalsavo.ElementsHub.Endpoints.AvailableDevices.Satellite;
using Jalsavo.ElementsHub.Endpoints.ConnectedDevices.Satellite;
using Jalsavo.ElementsHub.Endpoints.Lifecycle.Satellite;
using Jalsavo.ElementsHub.Endpoints.Scan.Satellite;
using Jalsavo.ElementsHub.Endpoints.SystemCheck;

namespace Jalsavo.ElementsHub.Business.Mapper
{
	public static class MapperRegistration
	{
		public static void Register(IServiceCollection builderServices)
		{
			// CreateMapper runs once here, so every profile must be added inside this
			// configuration lambda.
			var mapper = new MapperConfiguration(config =>
			{
				config.AddProfile<LifecycleMapperProfile>();
				config.AddProfile<SystemCheckDtoMapperProfile>();
				config.AddProfile<DeviceScanMapperProfile>();
				config.AddProfile<DeviceMapperProfile>();
				config.AddProfile<AvailableDeviceMapperProfile>();

				config.AddProfile<ConnectedDeviceMapperProfile>();

				// With AllowNullCollections a null source collection maps to null instead of an
				// empty collection.
				config.AllowNullCollections = true;
			}).CreateMapper();

			builderServices.AddSingleton(mapper);

			AddCustomConverters();
		}

		private static void AddCustomConverters()
		{
			TypeSerializationHelper.AddCustomSerializationByTypeName(
					   "System.Windows.Point",
					   _ => throw new NotSupportedException("Converting from System.Windows.Point is not supported"),
					   serialized =>
					   {
						   // Expects "x,y" with optional surrounding quotes, e.g. "\"12,34\""
						   // becomes Point(12, 34) and "12.25,34.75" is rounded to Point(12, 35); a missing
						   // comma throws IndexOutOfRange and a non-number throws FormatException.
						   var part = serialized.Trim('"').Split(',');
						   return new Point(ReadCoordinate(part[0]), ReadCoordinate(part[1]));
					   });

			TypeSerializationHelper.AddCustomSerializationByTypeName(
				"System.Collections.Generic.List`1[[System.Windows.Point]]",
				_ => throw new NotSupportedException("Converting from System.Collections.Generic.List`1[[System.Windows.Point]] is not supported"),
				serialized =>
				{
					// The stored text is a JSON array of "x,y" strings; for example,
					// ["1,2","3.6,4"] gives Point(1,2) and Point(4,4), and a JSON null gives an
					// empty list.
					var partPairs = JsonConvert.DeserializeObject<IEnumerable<string>>(serialized)?.ToList();
					if (partPairs is null)
					{
						return new List<Point>();
					}

					// Midpoints round to even, so "2.5,3.5" gives Point(2, 4).
					return partPairs.Select(pairString => pairString.Trim('"').Split(','))
								   .Select(pair => new Point(ReadCoordinate(pair[0]), ReadCoordinate(pair[1]))).ToList();
				});

			TypeSerializationHelper.AddCustomSerializationByTypeName(
				"System.Windows.Point[]",
				_ => throw new NotSupportedException("Converting from System.Windows.Point[] is not supported"),
				serialized =>
				{
					// Uses the same format as the list reader but fills a fixed-size array; a JSON
					// null gives an empty array.
					var partPairs = JsonConvert.DeserializeObject<string[]>(serialized);
					if (partPairs is null)
					{
						return Array.Empty<Point>();
					}

					var pointArray = new Point[partPairs.Length];
					for (var i = 0; i < partPairs.Length; i++)
					{
						var pair = partPairs[i].Trim('"').Split(',');
						pointArray[i] = new Point(ReadCoordinate(pair[0]), ReadCoordinate(pair[1]));
					}

					return pointArray;
				});
		}

		/// <summary>
		/// Reads one stored coordinate, rounding a fractional one to the int that Point holds.
		/// </summary>
		private static int ReadCoordinate(string coordinate) =>
			Convert.ToInt32(Convert.ToDouble(coordinate, CultureInfo.InvariantCulture));
	}
}
