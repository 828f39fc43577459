using AutoMapper;

namespace Jalsavo.ElementsHub.Endpoints.AvailableDevices.Satellite
{
	/// <summary>
	/// Maps of the endpoint's DTOs; the endpoints are not part of this project, so it holds none.
	/// </summary>
	public class AvailableDeviceMapperProfile : Profile
	{
	}
}
