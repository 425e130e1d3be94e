/*
 * Application service for pouring order records, built on the ABP CrudAppService. List queries are
 * ordered by pouring time and can be narrowed by a query type code. Output DTOs are filled with
 * project, unit project, part project and user names looked up in other repositories. Separate
 * quality and security update operations record the current user as the checker. When a new record
 * arrives without a code, a sequential code is generated for the current day.
 */
using Zalvotia.Ics.PouringOrder.Enums;
using Zalvotia.Ics.PouringOrder.Records.Dtos;
using Zalvotia.Ics.ProjectManagement.Projects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;

namespace Zalvotia.Ics.PouringOrder.Records
{
    public class PouringOrderRecordAppService :
        CrudAppService<PouringOrderRecord, PouringOrderRecordDto, Guid, PouringOrderRecordPagedAndSortedResultRequestDto, CreatePouringOrderRecordDto, UpdatePouringOrderRecordDto>,
        IPouringOrderRecordAppService
    {
        /// <summary>
        /// Get and list share the base permission, while create, update and delete each need their
        /// own sub-permission. The quality and security updates also reuse UpdatePolicyName.
        /// </summary>
        protected override string GetPolicyName { get; set; } = "PouringOrder.PouringOrderRecord";
        protected override string GetListPolicyName { get; set; } = "PouringOrder.PouringOrderRecord";
        protected override string CreatePolicyName { get; set; } = "PouringOrder.PouringOrderRecord.Create";
        protected override string UpdatePolicyName { get; set; } = "PouringOrder.PouringOrderRecord.Update";
        protected override string DeletePolicyName { get; set; } = "PouringOrder.PouringOrderRecord.Delete";

        private readonly IPouringOrderRecordRepository _repository;
        private readonly IProjectInfoRepository _projectInfoRepository;
        private readonly IUnitProjectRepository _unitProjectRepository;
        private readonly IPartProjectRepository _partProjectRepository;
        private readonly IIdentityUserRepository _identityUserRepository;

        public PouringOrderRecordAppService(
            IPouringOrderRecordRepository repository,
            IProjectInfoRepository projectInfoRepository,
            IUnitProjectRepository unitProjectRepository, 
            IPartProjectRepository partProjectRepository,
            IIdentityUserRepository identityUserRepository) : base(repository)
        {
            _repository = repository;
            _projectInfoRepository = projectInfoRepository;
            _unitProjectRepository = unitProjectRepository;
            _partProjectRepository = partProjectRepository;
            _identityUserRepository = identityUserRepository;
        }

        /// <summary>
        /// Newest pouring time comes first. QueryType "Q" keeps rows whose State is Checked and "S"
        /// keeps rows whose QualityState is Checked. "BI" keeps rows whose State, QualityState and
        /// SecurityState are all Checked and whose blend state is UnUsed. Any other value,
        /// including null, falls to default and leaves the query unfiltered.
        /// </summary>
        protected override async Task<IQueryable<PouringOrderRecord>> CreateFilteredQueryAsync(PouringOrderRecordPagedAndSortedResultRequestDto input)
        {
            IQueryable<PouringOrderRecord> query = (await base.CreateFilteredQueryAsync(input)).OrderByDescending(x => x.PouringTime);
            switch (input.QueryType)
            {
                case "Q":
                    query = query.Where(x => x.State == PouringOrderCheckState.Checked);
                    break;
                case "S":
                    query = query.Where(x => x.QualityState == PouringOrderCheckState.Checked);
                    break;
                case "BI":
                    query = query.Where(x =>
                        x.State == PouringOrderCheckState.Checked
                        && x.QualityState == PouringOrderCheckState.Checked
                        && x.SecurityState == PouringOrderCheckState.Checked
                        && x.BlendState == PouringOrderRecordBlendState.UnUsed
                        );
                    break;
                default:
                    break;
            }
            return query;
        }

        protected override async Task<List<PouringOrderRecordDto>> MapToGetListOutputDtosAsync(List<PouringOrderRecord> entities)
        {
            var dtos = ObjectMapper.Map<List<PouringOrderRecord>, List<PouringOrderRecordDto>>(entities);

            // Every project, unit project, part project and user is loaded once per call and then
            // matched in memory. The number of lookup queries therefore stays at four whatever the
            // page size. A name is left null when no row matches its id.
            var projects = await _projectInfoRepository.GetListAsync();
            var unitProjects = await _unitProjectRepository.GetListAsync();
            var partProjects = await _partProjectRepository.GetListAsync();
            var users = await _identityUserRepository.GetListAsync();

            foreach (var dto in dtos)
            {
                var project = projects.FirstOrDefault(x => x.Id == dto.ProjectId);
                var unitProject = unitProjects.FirstOrDefault(x => x.Id == dto.UnitProjectId);
                var partProject = partProjects.FirstOrDefault(x => x.Id == dto.PartProjectId);
                dto.ProjectName = project?.Name;
                dto.UnitProjectName = unitProject?.Name;
                dto.PartProjectName = partProject?.Name;
                // A user name is set only when the id is present and a matching user exists.
                // Otherwise it keeps whatever value the mapper gave it.
                if (dto.QualityUserId != null)
                {
                    var user = users.FirstOrDefault(x => x.Id == dto.QualityUserId.Value);
                    if (user != null)
                        dto.QualityUserName = user.Name;
                }
                if (dto.SecurityUserId != null)
                {
                    var user = users.FirstOrDefault(x => x.Id == dto.SecurityUserId.Value);
                    if (user != null)
                        dto.SecurityUserName = user.Name;
                }
            }
            return dtos;
        }
        /// <summary>
        /// Unlike the list path, this loads each related row by id. Casting a null ProjectId,
        /// UnitProjectId or PartProjectId to Guid throws. The repository GetAsync calls throw when
        /// no row matches instead of returning null.
        /// </summary>
        protected override async Task<PouringOrderRecordDto> MapToGetOutputDtoAsync(PouringOrderRecord entity)
        {
            var dto = await base.MapToGetOutputDtoAsync(entity);
            var project = await _projectInfoRepository.GetAsync((Guid)dto.ProjectId);
            var unitProject = await _unitProjectRepository.GetAsync((Guid)dto.UnitProjectId);
            var partProject = await _partProjectRepository.GetAsync((Guid)dto.PartProjectId);
            dto.ProjectName = project.Name;
            dto.UnitProjectName = unitProject.Name;
            dto.PartProjectName = partProject.Name;
            if (dto.QualityUserId != null)
            {
                var user = await _identityUserRepository.GetAsync((Guid)dto.QualityUserId);
                if (user != null)
                    dto.QualityUserName = user.Name;
            }
            if (dto.SecurityUserId != null)
            {
                var user = await _identityUserRepository.GetAsync((Guid)dto.SecurityUserId);
                if (user != null)
                    dto.SecurityUserName = user.Name;
            }
            return dto;
        }

        public async Task<PouringOrderRecordDto> UpdateQualityAsync(Guid id, UpdatePouringOrderRecordQualityDto input)
        {
            // These endpoints are not part of the base CRUD set, so they check the update
            // permission themselves before loading anything.
            CheckPolicy(UpdatePolicyName);
            var pouringOrderRecord = await _repository.GetAsync(id);
            // The input is mapped onto the loaded entity, so fields the mapping does not cover
            // keep their stored values. The current user is then stamped as the quality checker.
            pouringOrderRecord = ObjectMapper.Map<UpdatePouringOrderRecordQualityDto, PouringOrderRecord>(input, pouringOrderRecord);
            pouringOrderRecord.QualityUserId = CurrentUser.Id;

            pouringOrderRecord = await _repository.UpdateAsync(pouringOrderRecord);

            // The saved entity goes through MapToGetOutputDtoAsync, so the caller gets the same
            // name-enriched DTO as a single get.
            return await MapToGetOutputDtoAsync(pouringOrderRecord);
        }
        public async Task<PouringOrderRecordDto> UpdateSecurityAsync(Guid id, UpdatePouringOrderRecordSecurityDto input)
        {
            CheckPolicy(UpdatePolicyName);
            var pouringOrderRecord = await _repository.GetAsync(id);
            pouringOrderRecord = ObjectMapper.Map<UpdatePouringOrderRecordSecurityDto, PouringOrderRecord>(input, pouringOrderRecord);
            pouringOrderRecord.SecurityUserId = CurrentUser.Id;
            // Recipe is copied explicitly after the mapping and overrides whatever the mapper set
            // for it.
            pouringOrderRecord.Recipe = input.Recipe;

            pouringOrderRecord = await _repository.UpdateAsync(pouringOrderRecord);

            return await MapToGetOutputDtoAsync(pouringOrderRecord);
        }

        public override async Task<PouringOrderRecordDto> CreateAsync(CreatePouringOrderRecordDto input)
        {
            if (string.IsNullOrEmpty(input.Code))
            {
                // The prefix is "JZL", then today's date as yyyyMMdd, then a dash. The newest
                // existing code with that prefix is found by sorting codes as strings in
                // descending order.
                var pre = "JZL" + DateTime.Today.ToString("yyyyMMdd") + "-";
                var lastPouringOrderRecord = await AsyncExecuter.FirstOrDefaultAsync((await _repository.GetQueryableAsync())
                    .Where(x => x.Code.Contains(pre))
                    .OrderByDescending(x => x.Code));
                var maxOrderNo = 0;
                if (lastPouringOrderRecord != null)
                {
                    // A "1" is placed in front of the numeric suffix, so leading zeros survive int
                    // parsing. For example, a suffix of "007" parses as 1007. If parsing fails,
                    // maxOrderNo is 0.
                    int.TryParse("1" + lastPouringOrderRecord.Code.Substring(pre.Length), out maxOrderNo);
                }
                // With no earlier code, or with a failed parse, the counter starts from 1000. It
                // is then incremented to 1001, and dropping the leading digit yields "001".
                if (maxOrderNo < 1000)
                {
                    maxOrderNo = 1000;
                }
                maxOrderNo++;
                // Continuing the example, 1007 becomes 1008 and the new code ends in "008". This
                // keeps the suffix three digits wide.
                input.Code = pre + maxOrderNo.ToString().Substring(1);
            }

            // A code the caller supplies is kept as given. The base CreateAsync performs the
            // create permission check and saves the record.
            return await base.CreateAsync(input);
        }
    }
}
