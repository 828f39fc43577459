/*
 * Registers an AutoMapper profile that copies a Device entity into a DeviceV1Dto, member by member
 * from same-named source properties. It only takes effect once the profile is added to a
 * MapperConfiguration, as MapperRegistration.Register does.
 */
using AutoMapper;

using Jalsavo.Sdk.Devices.Business.Entities;

namespace Jalsavo.ElementsHub.Business.Entities
{
	public class DeviceMapperProfile : Profile
	{
		public DeviceMapperProfile()
		{
			// Each listed DTO member reads its same-named entity property; any DTO member left out
			// would fall back to AutoMapper's name matching.
			CreateMap<Device, DeviceV1Dto>()
				.ForMember(dto => dto.Identifier, member => member.MapFrom(entity => entity.Identifier))
				.ForMember(dto => dto.DeviceClass, member => member.MapFrom(entity => entity.DeviceClass))
				.ForMember(dto => dto.SerialNumber, member => member.MapFrom(entity => entity.SerialNumber))
				.ForMember(dto => dto.SerialNumbers, member => member.MapFrom(entity => entity.SerialNumbers))
				.ForMember(dto => dto.HardwareVersion, member => member.MapFrom(entity => entity.HardwareVersion))
				.ForMember(dto => dto.FirmwareVersion, member => member.MapFrom(entity => entity.FirmwareVersion))
				.ForMember(dto => dto.SoftwareVersion, member => member.MapFrom(entity => entity.SoftwareVersion))
				.ForMember(dto => dto.ComponentVersions, member => member.MapFrom(entity => entity.ComponentVersions));
		}
	}
}
