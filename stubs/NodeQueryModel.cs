// Stand-in (no registry serves it): FileManagementService's node, the ads content to export.
using System;

namespace FileManagementService.Models;

public class NodeQueryModel
{
    public Guid Id { get; set; }
}
