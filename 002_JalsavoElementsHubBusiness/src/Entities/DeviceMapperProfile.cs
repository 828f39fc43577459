using AutoMapper;

using Jalsavo.Sdk.Devices.Business.Entities;

namespace Jalsavo.ElementsHub.Business.Entities
{
	public class DeviceMapperProfile : Profile
	{
		public DeviceMapperProfile()
		{
			// Members are mapped explicitly one by one; a member added to DeviceV1Dto is still
			// filled by AutoMapper's name matching when Device has a property of the same name, so
			// only members with no matching source name need a new ForMember line here.
			CreateMap<Device, DeviceV1Dto>()
				.ForMember(entity => entity.Identifier, member => member.MapFrom(dto => dto.Identifier))
				.ForMember(entity => entity.DeviceClass, member => member.MapFrom(dto => dto.DeviceClass))
				.ForMember(entity => entity.SerialNumber, member => member.MapFrom(dto => dto.SerialNumber))
				.ForMember(entity => entity.SerialNumbers, member => member.MapFrom(dto => dto.SerialNumbers))
				.ForMember(entity => entity.HardwareVersion, member => member.MapFrom(dto => dto.HardwareVersion))
				.ForMember(entity => entity.FirmwareVersion, member => member.MapFrom(dto => dto.FirmwareVersion))
				.ForMember(entity => entity.SoftwareVersion, member => member.MapFrom(dto => dto.SoftwareVersion))
				.ForMember(entity => entity.ComponentVersions, member => member.MapFrom(dto => dto.ComponentVersions));
		}
	}
}
