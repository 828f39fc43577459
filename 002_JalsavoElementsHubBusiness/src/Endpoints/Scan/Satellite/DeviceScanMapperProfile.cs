using AutoMapper;

namespace Jalsavo.ElementsHub.Endpoints.Scan.Satellite
{
	/// <summary>
	/// Maps of the endpoint's DTOs; the endpoints are not part of this project, so it holds none.
	/// </summary>
	public class DeviceScanMapperProfile : Profile
	{
	}
}
