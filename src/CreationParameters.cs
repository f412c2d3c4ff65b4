using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;

/// <summary>
/// Settings that describe one project to be created from an object file. All tool options are held
/// as strings, so "true"/"false" values are passed through as text rather than parsed here.
/// </summary>
public class CreationParameters
{
    /// <summary>
    /// File path of the .obj/.o file that we want to create projecet from.
    /// It can be relative or absolute.
    /// </summary>
    public string ObjectFilePath { get; set; }

    /// <summary>
    /// Full path to the folder location where the project and solution, if they do not already exist, needs to be created.
    /// </summary>
    public string ProjectParentFolderLocation { get; set; }

    /// <summary>
    /// Name of the project that we want to create
    /// </summary>
    public string ProjectName { get; set; }

    /// <summary>
    /// Name of the AVR device name like "ATmega16" on which the projecet is being created.
    /// </summary>
    public string AVRDeviceName { get; set; }

    /// <summary>
    /// Name of the tool like "AVR Sim".
    /// </summary>
    public string AvrToolName { get; set; }

    /// <summary>
    /// Whether to suppress the wizard and use the specified parameters for project creation
    /// </summary>
    public bool SuppressWizard { get; set; }

    /// <summary>
    /// Whether to suppress the pop up that remaps project sources to new location
    /// </summary>
    public bool SuppressRemapperDialog { get; set; }

    /// <summary>
    /// Whether to use custom external GDB executable
    /// </summary>
    public string UseGdb { get; set; }

    /// <summary>
    /// If <see cref="UseGdb"/> is <c>true</c> then this property stores the path of the GDB executable that is to be used
    /// </summary>
    public string UseGdbCustomPath { get; set; }

    /// <summary>
    /// If <see cref="UseGdb"/> is <c>true</c> then this property stores the GDB startup option that is to be used
    /// </summary>
    public string GdbCustomPath { get; set; }

    /// <summary>
    /// If <see cref="UseGdb"/> is <c>true</c> and <see cref="GdbStartupCommand"/> is set to <c>Launch Immediately</c> then this property stores the GDB launch options that is to be used
    /// </summary>
    public string GdbStartupCommand { get; set; }

    /// <summary>
    /// Mention whether the new structure should be based on actual folders or on virtual folders.
    /// </summary>
    public RootFolderCreationPattern FolderCreationPattern { get; set; }

    /// <summary>
    /// Specify whether files from the project need to be usd as links or is the file copied to the solution folder
    /// Default value is false, i.e by default files are copied.
    /// </summary>
    public bool IsLinkFile { get; set; }

    /// <summary>
    /// Instance of IVsSolution is required to keep the global solution collection updated.
    /// </summary>
    public IVsSolution VsSolution { get; set; }

    /// <summary>
    /// Per-tool launch data that is keyed by name. It is carried over as-is to
    /// ObjProjectInfo.ToolInstanceInfo.
    /// </summary>
    public Dictionary<string, object> ToolInstanceInfo
    {
        get;

        set;
    }

    /// <summary>
    /// <para/>Specify the AVR tool interface to be used.
    /// </summary>
    public string AvrToolInterface { get; set; }

    /// <summary>
    /// <para>Keep the contents of the EEPROM memory during programming. This setting is normally only used for memory programming.</para>
    /// <para>Valid values: 
    /// <list type="bullet">
    /// <item>"true"</item>
    /// <item>"false"</item>
    /// </list>
    /// </para>
    /// </summary>
    public string PreserveEEPROM { get; set; }

    /// <summary>
    /// <para>Keep the debug timers running when halted.</para>
    /// <para>Valid values: 
    /// <list type="bullet">
    /// <item>"true"</item>
    /// <item>"false"</item>
    /// </list>
    /// </para>
    /// </summary>
    public string KeepTimersRunning { get; set; }

    /// <summary>
    /// <para>Specifies if the VTOR register will be overridden when starting up the AVR Dragon.</para>
    /// <para>Valid values: 
    /// <list type="bullet">
    /// <item>"true"</item>
    /// <item>"false"</item>
    /// </list>
    /// </para>
    /// </summary>
    public string OverrideVtor { get; set; }

    /// <summary>
    /// <para>The VTOR address to use if OverrideVtor is true. The address must be aligned to a 1024-byte boundary.</para>
    /// <para>
    /// <para>Valid values: any number in the range 0x00000000 to 0xFFFFFF00; but it must be divisble by 1024</para>
    /// </para>
    /// </summary>
    public string OverrideVtorValue { get; set; }

    /// <summary>
    /// <para>Enables or disables a simple instruction cache with 16 lines and optionally line aliasing for the debugger, to speed up breakpoints.</para>
    /// <para>Valid values: 
    /// <list type="bullet">
    /// <item>"true"</item>
    /// <item>"false"</item>
    /// </list>
    /// </para>
    /// </summary>
    public string CacheFlash { get; set; }

    /// <summary>
    /// <para>Used to specify a non-cacheable window of flash memory allowing you to still manualy program the uncached locations. This is on top of the range that is always protected, while enabling CacheFlash. This option should only be needed for very special cases of runtime programming or manual bit juggling, details are described in the "AVR Dragon Series" chapter of the Users Manual.</para>
    /// <para>Valid values: any valid hex address range as the string "0xFFFFFFFF-0xFFFFFFFF"</para>
    /// </summary>
    public string UncachedRange { get; set; }

    /// <summary>
    /// <para>Specify when to auto erase flash memory before programming.</para>
    /// <para>Valid values: 
    /// <list type="bullet">
    /// <item>"None"</item>
    /// <item>"At Chip Erase"</item>
    /// <item>"Every Time Program Memory Loaded"</item>
    /// <item>"On unprogrammed part"</item>
    /// </list>
    /// </para>
    /// </summary>
    public string Eraseonlaunchrule { get; set; }

    /// <summary>
    /// <para>Specify how to treat the section of flash memory specified by the Bootloader Size fuses. This section of code typically contains a bootloader for In System Programming and is normally programmed with the help of an ISP programing device.</para>
    /// <para>Valid values: 
    /// <list type="bullet">
    /// <item>"As Fuse"</item>
    /// <item>"Always"</item>
    /// <item>"Never"</item>
    /// </list>
    /// </para>
    /// </summary>
    public string BootSegment { get; set; }

    /// <summary>
    /// <para>Specifies what action to take after the Device is programmed when using a debugger. External reset will make sure that the device is reset with the reset pin. Power-on reset will cycle the power on the board. None will do nothing.</para>
    /// <para>Valid values: 
    /// <list type="bullet">
    /// <item>"Do Nothing"</item>
    /// <item>"External Reset"</item>
    /// <item>"Power On Reset"</item>
    /// </list>
    /// </para>
    /// </summary>
    public string ResetRule { get; set; }

    /// <summary>
    /// Held as a string, like the other tool options.
    /// </summary>
    public string ProgFlashFromRam { get; set; }

    public string RamSnippetAddress { get; set; }

}
