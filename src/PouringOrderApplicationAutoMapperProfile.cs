/*
 * Defines AutoMapper maps between pouring order records and their DTOs: the record-to-DTO map
 * ignores five name fields, and four input DTOs map onto the record entity.
 */
using System.Collections.Generic;
using AutoMapper;
using Zalvotia.Ics.PouringOrder.Records;
using Zalvotia.Ics.PouringOrder.Records.Dtos;


namespace Zalvotia.Ics.PouringOrder
{
    public class PouringOrderApplicationAutoMapperProfile : Profile
    {
        public PouringOrderApplicationAutoMapperProfile()
        {
            //List
            CreateMap<PouringOrderRecord, PouringOrderRecordDto>()
                .ForMember(x => x.ProjectName, options => options.Ignore())
                .ForMember(x => x.UnitProjectName, options => options.Ignore())
                .ForMember(x => x.PartProjectName, options => options.Ignore())
                .ForMember(x => x.QualityUserName, options => options.Ignore())
                .ForMember(x => x.SecurityUserName, options => options.Ignore());

            //Record
            CreateMap<CreatePouringOrderRecordDto, PouringOrderRecord>(MemberList.Source);
            // MemberList.Source makes validation check that every member of the update DTO has a
            // matching record member, instead of every record member needing a source.
            CreateMap<UpdatePouringOrderRecordDto, PouringOrderRecord>(MemberList.Source);
            CreateMap<UpdatePouringOrderRecordQualityDto, PouringOrderRecord>(MemberList.Source);
            // Quality and security updates each have their own source-validated map onto the same
            // entity type.
            CreateMap<UpdatePouringOrderRecordSecurityDto, PouringOrderRecord>(MemberList.Source);
        }
    }
}
