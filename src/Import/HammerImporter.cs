/*
 * Reads a binary model file through a HammerFileIOReader and passes what it finds to an
 * IHammerDomainBuilder as system settings, node data that refers to tables, and pipe data. The
 * file is a tree of blocks. Each block starts with a header that SkipBlockHeader steps over, holds
 * pairs of a one-byte code and a value, and ends when ReadCode returns 0. A code's meaning depends
 * on the block it sits in. ImportHammerFile validates the file key, then LoadFileData makes three
 * passes over the same top-level blocks, seeking back each time, so that units, then settings and
 * tables, are known before nodes and pipes are built. The only state the methods share is the
 * reader in m_Reader, which each public entry point replaces.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Syrofen.Calculations.Hammer.Domain.Import.NodeDataTypes;
using Syrofen.Calculations.Hammer.Support;
using Syrofen.Support.User;
using Syrofen.Support.Support;
using Syrofen.Support.Units;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Calculations.Hammer.Domain.Import;

namespace Syrofen.Calculations.Hammer.Domain.Import
{
	/// <summary>
  /// This class loads an "Hammer" document and creates domain objects (i.e. <see cref="HammerData"/> object)
  /// from the loaded data.
	/// </summary>
  public class HammerImporter
	{
    #region Constants

    #region Global blocks
    // These constants define the list of valid blocks that can be read from an Hammer document.
    // These blocks describe the general type of data the group of blocks contains.  
    private const byte HAMMER_DOCUMENT = 1; 
    #endregion // end of Document blocks


      #region Model blocks
    /// <summary>
    /// Top-level block codes, compared with the outermost code read by LoadFileData and
    /// ReadUnitSystem. Only MODEL, NODES, PIPES, TABLES and FLEXUNITS have a case in LoadFileData.
    /// Every other top-level code, including the color map, legend and graphics ones, is skipped as
    /// a whole block with Reader.SkipBlock.
    /// </summary>
    private const byte TYPE_MODEL									= 1;
    private const byte TYPE_NODES									= 2;
    private const byte TYPE_PIPES									= 3;
    private const byte TYPE_TABLES								= 4;
    private const byte TYPE_COLOR_MAP							= 5;
    private const byte TYPE_FLEXUNITS							= 6;
    private const byte TYPE_LEGENDS								= 8;
    private const byte TYPE_GRAPHICS							= 9;
    #endregion // end of Global blocks


    #region Model blocks

    /// <summary>
    /// Codes inside the model settings block read by LoadModelSettings. Each code fixes the type of
    /// the value after it (int, float, double, bool, string or a nested block). Reading the wrong
    /// type for a code would leave the reader off position for every later read in the block.
    /// </summary>
    private const byte SETTINGS_VERSION											= 1;	// Settings.h
		private const byte SETTINGS_DEBUG_LEVEL									= 2;	// Settings.h (debugging only)
		private const byte SETTINGS_INIT_FLOW_CONSISTENCY				= 3;	// ModelParams.h
		private const byte SETTINGS_INIT_HEAD_CONSISTENCY				= 4;	// ModelParams.h
		private const byte SETTINGS_CRITERION										= 5;	// ModelParams.h
		private const byte SETTINGS_DECREMENT_ELEVATION					= 6;	// ModelParams.h
		private const byte SETTINGS_ENABLE_RPT									= 7;	// ModelParams.h
		private const byte SETTINGS_SHOW_EXTREME_HEADS_AFTER		= 8;	// ModelParams.h
		private const byte SETTINGS_REPORT_HISTORIES_AFTER			= 9;	// ModelParams.h
		private const byte SETTINGS_EXTENDED_CAV								= 10;	// ModelParams.h
		private const byte SETTINGS_FRICTION_FACTOR							= 11;	// ModelParams.h
		private const byte SETTINGS_FIRST_TIME_STEP							= 12;	// ModelParams.h
		private const byte SETTINGS_LAST_TIME_STEP							= 13;	// ModelParams.h
		private const byte SETTINGS_KINETIC_VISCOSITY						= 14;	// ModelParams.h
		private const byte SETTINGS_HYDROGRAPH_FILE							= 15;	// ModelParams.h
		private const byte SETTINGS_NAME												= 16;	// ModelParams.h
		private const byte SETTINGS_PRECISION										= 17;	// ModelParams.h
		private const byte SETTINGS_RUN_DURATION								= 18;	// ModelParams.h
		private const byte SETTINGS_SPECIFIC_GRAVITY						= 19;	// ModelParams.h
		private const byte SETTINGS_DURATION_TIME_TYPE					= 20;	// ModelParams.h
		private const byte SETTINGS_WAVE_VELOCITY								= 21;	// ModelParams.h
		private const byte SETTINGS_UNITS												= 22;	// ModelParams.h
		private const byte SETTINGS_PRINT_OUTPUT_LOG						= 23;	// ModelParams.h
		private const byte SETTINGS_REPORT_POINT_TYPE						= 24;	// ModelParams.h
		private const byte SETTINGS_REPORT_TIME_TYPE						= 25;	// ModelParams.h
		private const byte SETTINGS_REPORT_TIME_PERIOD					= 26;	// ModelParams.h
		private const byte SETTINGS_VAPOUR_PRESSURE							= 27;	// ModelParams.h
		private const byte SETTINGS_PRINT_OPENING_CLOSING_POCKETS_IN_LOG = 28; // ModelParams.h
		private const byte SETTINGS_PRINT_POINT_HISTORIES           = 29; // ModelParams.h
		private const byte SETTINGS_REPORT_POINTS										= 30;	// ModelParams.h
		private const byte SETTINGS_REPORT_TIMES										= 31;	// ModelParams.h
		private const byte SETTINGS_REPORT_PATHS										= 32;	// ModelParams.h
		private const byte SETTINGS_VAPOUR_PRESSURES								= 33;	// ModelParams.h
    private const byte SETTINGS_LABEL_FONT                      = 34; // Settings.h
    private const byte SETTINGS_DISPLAY_SHORT_LABEL             = 35; // Settings.h
    private const byte SETTINGS_ALLOW_LONG_LABEL                = 36; // Settings.h
    private const byte SETTINGS_TRUNCATE_TYPE                   = 37; // Settings.h
    private const byte SETTINGS_MAX_CHAR_DISPLAY                = 38; // Settings.h
    private const byte SETTINGS_MAX_CHAR_OUTPUT                 = 39; // Settings.h
    private const byte SETTINGS_NORMALIZED_SPECIFIC_GRAVITY		  = 40; // ModelParams.h
    private const byte SETTINGS_OUTPUT_SPECIFIC_GRAVITY				  = 41; // ModelParams.h
    private const byte SETTINGS_DISPLAY_NODE_LABEL              = 42; // Settings.h
    private const byte SETTINGS_DISPLAY_PIPE_LABEL              = 43; // Settings.h
    private const byte SETTINGS_RESET_RESULTS                   = 44; // Settings.h
 		private const byte SETTINGS_SHOW_INTERIOR_POINTS						  = 45; // ModelParams.h
    private const byte SETTINGS_TEXT_SCALE                      = 46; // Settings.h 
    private const byte SETTINGS_SYMBOL_SCALE                    = 47; // SettingsService.h  
    private const byte SETTINGS_PIPE_SCALE                      = 48; // Settings.h         
    private const byte SETTINGS_DISPLAY_NODES                   = 49; // Settings.h             
    private const byte SETTINGS_DISPLAY_PIPES                   = 50; // Settings.h             
	  private const byte SETTINGS_ADJUSTMENT_TYPE				          = 51; // Settings.h             
	  private const byte SETTINGS_USERTIMESTEP					          = 52; // Settings.h             
	  private const byte SETTINGS_STEADY_STATE_LINEAR				      = 53;	// ModelParams.h
	  private const byte SETTINGS_STEADY_STATE_ACCURACY				    = 54;	// ModelParams.h
	  private const byte SETTINGS_STEADY_STATE_TRIALS 				    = 55;	// ModelParams.h
	  private const byte SETTINGS_STEADY_STATE_FRICTION_METHOD		= 56;	// ModelParams.h
    private const byte SETTINGS_COMPOSITE_NODES                 = 57; // ... CompositeNodes.h
    private const byte SETTINGS_FORCES_X_CONV_FACTOR            = 58; // ... ModelParams.h
    private const byte SETTINGS_FORCES_Y_CONV_FACTOR            = 59; // ... ModelParams.h
    private const byte SETTINGS_FORCES_EXCLUDE_WEIGHT           = 60; // ... ModelParams.h
    private const byte SETTINGS_FORCES_EXCLUDE_PRESSURE         = 61; // ... ModelParams.h
    private const byte SETTINGS_FORCES_OP_PRESSURE              = 62; // ... ModelParams.h
    private const byte SETTINGS_FORCES_TRANSPOSE_Y_Z            = 63; // ... ModelParams.h
    private const byte SETTINGS_COMPOSITE_NODES_REPORT_TYPE     = 64; // ModelParams.h
    #endregion


    #region RP blocks

    /// <summary>
    /// Code inside the nested report points block; any other code found there is passed over with
    /// SkipNextValueInFile.
    /// </summary>
    private const byte REPORT_POINTS_RP_POINT = 1;

    #endregion


    #region RT blocks

    /// <summary>
    /// Code inside the nested report times block; each entry carries one int time, and other codes
    /// are skipped.
    /// </summary>
    private const byte REPORT_TIMES_RT_TIME = 1;

    #endregion // end of RT blocks


    #region RPP blocks

    /// <summary>
    /// REPORT_PATHS_RP_PATH opens a nested block for one path. RP_NAME and RP_PIPE only have
    /// meaning inside that inner block.
    /// </summary>
    private const byte REPORT_PATHS_RP_PATH						= 1;
    private const byte REPORT_PATHS_RP_NAME						= 2;
    private const byte REPORT_PATHS_RP_PIPE						= 3;

    #endregion // end of RRP blocks


    #region VP blocks

    /// <summary>
    /// VP_VAPOUR_PRESSURE opens a nested block per category; the other three codes are read only
    /// inside it.
    /// </summary>
    private const byte VP_VAPOUR_PRESSURE	= 1;
    private const byte VP_NAME						= 2;
    private const byte VP_PRESSURE				= 3;
    private const byte VP_NODE						= 4;

    #endregion // end of VP blocks


    #region CN blocks

	/// <summary>
	/// COMPOSITE_NODES_GROUP opens a nested block per group; the name, hub node and member node
	/// codes are read only inside it.
	/// </summary>
	private const byte COMPOSITE_NODES_GROUP							= 1;	// CompositeNodesGroup.h
	private const byte COMPOSITE_NODES_NAME								= 2;	// CompositeNodesGroup.h
	private const byte COMPOSITE_NODES_HUB_NODE							= 3;	// CompositeNodesGroup.h
	private const byte COMPOSITE_NODES_NODE								= 4;	// CompositeNodesGroup.h

    #endregion // end of CN blocks


    #region NODES blocks

    /// <summary>
    /// NODES_NODE marks each node's own block inside the nodes block. The NODE_CODE_ values below
    /// are read only inside that block by LoadNodeData, so their overlap with other blocks' values
    /// does not matter. Result codes 86 to 91 and 99 are read and dropped.
    /// </summary>
    private const byte NODES_NODE			= 1;
		
    private const byte NODE_CODE_ID						  = 1;
    private const byte NODE_CODE_X						  = 2;
    private const byte NODE_CODE_Y						  = 3;
    private const byte NODE_CODE_ELEVATION		  = 4;
    private const byte NODE_CODE_LABEL				  = 5;
    private const byte NODE_CODE_DESCRIPTION	  = 6;
    private const byte NODE_CODE_STATE 				  = 7;
    private const byte NODE_CODE_GROUND_ELEVATION = 8; 
    private const byte NODE_CODE_REPORT_PERIOD	  = 9;
    private const byte NODE_CODE_CODE					  = 10;
    private const byte NODE_CODE_PARAMS				  = 11;
    private const byte NODE_CODE_MAX_HEAD 		  = 86; 
    private const byte NODE_CODE_MIN_HEAD 		  = 87; 
    private const byte NODE_CODE_MAX_PRESSURE 	= 88; 
    private const byte NODE_CODE_MIN_PRESSURE 	= 89; 
    private const byte NODE_CODE_MAX_VAP_VOL 	  = 90; 
    private const byte NODE_CODE_MAX_AIR_VOL 	  = 91; 
    private const byte NODE_CODE_PREV_PRESET    = 99; 

    #endregion // end of NODES blocks


    #region PIPES blocks

    /// <summary>
    /// PIPES_PIPE marks each pipe's own block; the PIPE_ codes that follow are read inside it by
    /// LoadPipeData.
    /// </summary>
    private const byte PIPES_PIPE					= 1;

    private const byte PIPE_ID						= 1;
    private const byte PIPE_LABEL					= 2;
    private const byte PIPE_DESCRIPTION		= 3;
    private const byte PIPE_CHECK_VALVE		= 4;
    private const byte PIPE_REPORT_PERIOD	= 5;
    private const byte PIPE_LENGTH				= 6;
    private const byte PIPE_DIAMETER			= 7;
    private const byte PIPE_FRICTION_COEFF= 8;
    private const byte PIPE_WAVE_VELOCITY	= 9;
    private const byte PIPE_INIT_FLOW			= 10;
    private const byte PIPE_HEAD_1				= 11;
    private const byte PIPE_HEAD_2				= 12;
    private const byte PIPE_FROM_NODE_LABEL	= 13;
    private const byte PIPE_TO_NODE_LABEL		= 14;
    private const byte PIPE_PIPE_COLOR_DATA= 15;
    private const byte PIPE_PREV_PRESET		= 16;
    private const byte PIPE_MATERIAL		  = 17;
    private const byte PIPE_ROUGHNESS_HEIGHT= 18;
    private const byte PIPE_USE_ROUGHNESS_HEIGHT= 19;
    private const byte PIPE_HIDDEN_COEFF_C  = 20;

		/// <summary>
		/// Codes inside a pipe's color block read by LoadPipeColor. Codes 1 and 2 carry counted
		/// arrays that are seeked over, 3 to 12 carry one float each, and 13 and 14 have no case,
		/// so they go through SkipNextValueInFile.
		/// </summary>
		private const byte PIPE_COLOR_POINT_WEIGHT					= 1;
    private const byte PIPE_COLOR_POINT_DATA						= 2;
    private const byte PIPE_COLOR_MAX_HEAD							= 3;
    private const byte PIPE_COLOR_MIN_HEAD							= 4;
    private const byte PIPE_COLOR_MAX_FLOW							= 5;
    private const byte PIPE_COLOR_MIN_FLOW							= 6;
    private const byte PIPE_COLOR_MAX_VAP_VOL						= 7;
    private const byte PIPE_COLOR_MAX_AIR_VOL						= 8;
    private const byte PIPE_COLOR_MAX_PRESSURE					= 9;
    private const byte PIPE_COLOR_MIN_PRESSURE					= 10;
    private const byte PIPE_COLOR_MAX_VELOCITY					= 11;
    private const byte PIPE_COLOR_MIN_VELOCITY					= 12;
    private const byte PIPE_COLOR_WAVE_ADJUSTMENT				= 13;
    private const byte PIPE_COLOR_LENGTH_ADJUSTMENT			= 14;

    #endregion // end of PIPES blocks


		#region TABLES blocks

    /// <summary>
    /// Table nesting: T_TABLE sits inside the tables block, TABLE_ID, TABLE_NAME and TABLE_ITEMS
    /// inside one table, TABLE_I_ITEM inside the items block, and the X and Y entry codes inside
    /// each item.
    /// </summary>
    private const byte T_TABLE	= 1;

    private const byte TABLE_ID		= 1;
    private const byte TABLE_NAME	= 2;
    private const byte TABLE_ITEMS= 3;

    private const byte TABLE_I_ITEM	= 1;

    private const byte TABLE_ENTRY_X	= 1;
    private const byte TABLE_ENTRY_Y	= 2;

    #endregion // end of TABLES blocks

		
		#region COLORMAP blocks

    /// <summary>
    /// Color map codes handled by LoadColorMap. CM_COLOR_MAP_DATA opens a nested block handled by
    /// LoadColorMapData, and all the others carry one int or bool.
    /// </summary>
    private const byte CM_PIPE_MAP_TYPE			= 1;
    private const byte CM_COLOR_MAP_DATA		= 2;
    private const byte CM_NODE_MAP_TYPE			= 3;
    private const byte CM_HAS_PRESSURE			= 4;
    private const byte CM_HAS_VELOCITY			= 5;
    private const byte CM_HAS_WAVE_ADJUSTMENT	= 6;
    private const byte CM_HAS_LENGTH_ADJUSTMENT	= 7;

    #endregion // end of COLORMAP blocks


    #region COLORMAP DATA blocks

    /// <summary>
    /// Codes of a color map data block. CMD_COLOR_RAMP opens a block of CR_ codes, whose
    /// CR_COLOR_DATA in turn opens a block of CRD_ codes.
    /// </summary>
    private const byte CMD_TYPE					= 1;
    private const byte CMD_SCALE_TYPE			= 2;
    private const byte CMD_DEF_MIN_VALUE		= 3;
    private const byte CMD_DEF_MAX_VALUE		= 4;
    private const byte CMD_MIN_VALUE			= 5;
    private const byte CMD_MAX_VALUE			= 6;
    private const byte CMD_MIN_PERCENT			= 7;
    private const byte CMD_MAX_PERCENT			= 8;
    private const byte CMD_COLOR_RAMP			= 9;
    private const byte CMD_ENABLE_GRADIENT		= 10;

    #endregion // end of COLORMAP DATA blocks


		#region COLOR RAMP blocks

    private const byte CR_COLOR_DATA	= 1;
    private const byte CR_NAME			= 2;
    private const byte CR_IS_SYSTEM		= 3;

    #endregion // end of COLOR RAMP blocks


    #region COLOR RAMP DATA blocks

    private const byte CRD_PERCENT	= 1;
    private const byte CRD_COLOR	= 2;

    #endregion // end of COLOR RAMP DATA blocks


    #region LEGENDS blocks

    /// <summary>
    /// Each L_LEGENDS entry is a nested block whose contents LoadLegends skips value by value.
    /// </summary>
    private const byte L_LEGENDS = 1;

    #endregion // end of LEGENDS blocks


    #region FLEXUNITS blocks

    /// <summary>
    /// UNIT_DATA opens a nested block of FLEXUNIT_ codes describing one displayed unit. UNIT_SYSTEM
    /// carries the int that LoadDisplayUnits returns.
    /// </summary>
    private const byte UNIT_DATA		= 1;
    private const byte UNIT_SYSTEM		= 2;

    private const byte FLEXUNIT_TYPE									= 1;
    private const byte FLEXUNIT_INDEX									= 2;
    private const byte FLEXUNIT_PRECISION							= 3;
	private const byte FLEXUNIT_SCIENTIFIC_NOTATION					= 4;
    /// <summary>
    /// A value of the FLEXUNIT_TYPE field, not a block code. When an entry's type equals it,
    /// LoadDisplayUnits treats the entry's index as a HammerFrictionCoeffUnit.
    /// </summary>
    private const byte FLEXUNIT_TYPE_FRICTION_COEFFICIENT	= 13;

    #endregion // end of FLEXUNITS blocks


    #endregion // end of Model blocks

		#region Data

    /// <summary>
    /// Reader over the file being read, set by ImportHammerFile and ReadUnitSystem before any
    /// private method runs. Every private read goes through the Reader property, so the reader's
    /// position is the state handed from one loader to the next. A second call on the same instance
    /// replaces it, so one instance reads one file at a time.
    /// </summary>
    private HammerFileIOReader m_Reader;

		#endregion


    #region Constructor

    /// <summary>
    /// Creates a new instance of the <see cref="HammerImporter"/> class.
    /// </summary>
    public HammerImporter()
    {
    }

    #endregion


    #region Public Methods


		/// <summary>
		/// Same as the four-argument overload with a NullProgressIndicator, so callers that show no
		/// progress get identical parsing.
		/// </summary>
		public void ImportHammerFile(string filename, IHammerDomainBuilder domainBuilder, out ArrayList resultingUserNotifications)
		{
			ImportHammerFile(filename, domainBuilder, new NullProgressIndicator(), out resultingUserNotifications);
		}

		/// <summary>
		/// Opens and validates the file, then loads all blocks while the builder is in bulk insert
		/// mode, and finally runs the builder's post-processing inside that same mode.
		/// </summary>
		public void ImportHammerFile(string filename, IHammerDomainBuilder domainBuilder, IProgressIndicator progressIndicator, out ArrayList resultingUserNotifications)
		{
      // The list is created before any check; LoadNodes and the builder's CreateNodes calls add
      // their notifications to it.
      resultingUserNotifications = new ArrayList();
      //Disable the cancel button.
      progressIndicator.CanCancel = false;
      //Ensure the Hammer file exists.
      if( !File.Exists( filename ) )
        throw new FileNotFoundException(TextManager.Current["FileNotFound", filename]);

      // A missing file is rejected above with FileNotFoundException before anything is opened. The
      // reader is created before the try so that the finally below always has one to close.
      FileStream fileStream = File.OpenRead(filename);
      BinaryReader binaryReader = new BinaryReader(fileStream);
      m_Reader = new HammerFileIOReader(binaryReader);

      try
      {
        // Every stage follows the same progress pattern: AddTask, IncrementTask, BeginTask(1), one
        // IncrementStep, then EndTask.
        progressIndicator.AddTask(TextManager.Current["hchd.CheckIfValidHammerFileTask"]);
        progressIndicator.IncrementTask();
        progressIndicator.BeginTask(1);
        // Must be the first read. It consumes the file key, the document code and that block's
        // header, which leaves the reader at the first top-level code that LoadFileData records as
        // its restart point.
        CheckIfValidHammerFile();
        progressIndicator.IncrementStep();
        progressIndicator.EndTask();

        // Bulk insert mode covers both loading and post-processing. ExitBulkInsertMode sits in a
        // finally, so the builder leaves the mode even when a loader throws, for example on an
        // unknown node type.
        domainBuilder.EnterBulkInsertMode();
        try
        {
          LoadFileData(domainBuilder, progressIndicator, resultingUserNotifications);
          progressIndicator.AddTask(TextManager.Current["hchd.DoDomainBuilderPostProcessingTask"]);
          progressIndicator.IncrementTask();
          progressIndicator.BeginTask(1);
          // Runs only after every node and pipe list has been handed to the builder, and still
          // inside bulk insert mode.
          domainBuilder.DoPostProcessing();
        }
        finally
        {
          domainBuilder.ExitBulkInsertMode();
        }

        // Closes the post-processing task begun above. It is outside the inner try, so if loading
        // or post-processing throws, this task is never ended.
        progressIndicator.IncrementStep();
        progressIndicator.EndTask();
      }
      finally
      {
        // Closes the reader whether validation and loading succeeded or threw. m_Reader itself
        // stays set after this, unlike in ReadUnitSystem.
        Reader.Close();
      }
    }

    /// <summary>
    /// Opens the file only to learn its unit system. It validates the header, then lets the private
    /// ReadUnitSystem scan top-level blocks for the flex units block.
    /// </summary>
    public UnitSystem ReadUnitSystem(string filename)
    {
      if( !File.Exists( filename ) )
        throw new FileNotFoundException(TextManager.Current["FileNotFound", filename]);
      
      FileStream fileStream = File.OpenRead(filename);
      BinaryReader binaryReader = new BinaryReader(fileStream);
      m_Reader = new HammerFileIOReader(binaryReader);
      // Returned if the private ReadUnitSystem throws before assigning; it is overwritten with
      // that method's result otherwise.
      UnitSystem unitSystem = UnitSystem.UsCustomary;	// assume US customary

      try
      {
        CheckIfValidHammerFile();
        unitSystem = ReadUnitSystem();
      }
      finally
      {
        Reader.Close();
        // Clearing the field after closing means any later private read on this instance fails
        // with a null reference rather than reading a closed stream.
        m_Reader = null;
      }
      return unitSystem;
    }

    #endregion
	
	
		#region Protected and Private Methods

    /// <summary>
    /// Throws ApplicationException with a localised message when the leading 32-bit key differs
    /// from the fixed constant, or when the first code is not HAMMER_DOCUMENT. On success it also
    /// steps over that document block's header.
    /// </summary>
    private void CheckIfValidHammerFile()
    {
      // The key is read with ReadRawUInt32, whereas everything after it is read through the coded
      // readers.
      uint fileKey = Reader.ReadRawUInt32();

      //See if the file has the current key.
      if (fileKey != 0xCAFEBABE)
        //If the key isn't correct, throw a new exception.
        throw new ApplicationException(TextManager.Current["hdi.InvalidFileKey"]);

      if (ReadCode() != HAMMER_DOCUMENT)
        throw new ApplicationException(TextManager.Current["hdi.InvalidFileType"]);

      // After this the next ReadCode returns the first top-level block code, which is the position
      // LoadFileData saves.
      SkipBlockHeader();
    }


    /// <summary>
    /// Loads the body in three passes over the top-level blocks, each ending at the 0 code and each
    /// restarting at savePosition. Pass one reads only the flex units block so that
    /// domainBuilder.UnitSystem is set before any values reach the builder. Pass two fills
    /// systemData from the model block and the table map from the tables block. Pass three loads
    /// nodes, pipes and the flex units again. Nodes rely on pass two: table data is attached per
    /// node, and systemData is handed to valve node data.
    /// </summary>
    private void LoadFileData(IHammerDomainBuilder domainBuilder, IProgressIndicator progressIndicator, ArrayList resultingUserNotifications)
    {
      // Filled in pass two by LoadModelSettings, which also hands it to the builder.
      // CreateHammerNodeDataObject reads it in pass three.
      HammerSystemData systemData = new HammerSystemData();
      // Keyed by each table's HammerID. It must be complete before LoadNodes runs, because
      // AssignAnyNeededTableData looks tables up in it.
      IDictionary tableIDToTableDataMap = new Hashtable();
      // used so we can come back to this point later on ...
      int savePosition = Reader.Position;

      // read the unit system first so we can convert the other files as necessary ...
      progressIndicator.AddTask(TextManager.Current["hchd.LoadModelSettingsAndTablesTask"]);
      progressIndicator.IncrementTask();
      progressIndicator.BeginTask(1);
      byte code;
      // The 0 code ending the top-level sequence ends each pass. Unmatched blocks are skipped
      // whole, so each later pass re-scans blocks an earlier pass already read.
      while( ( code = ReadCode() ) != 0 )
      {
        switch(code)
        {
          case ( TYPE_FLEXUNITS ):
          {
            // A null builder makes LoadDisplayUnits skip AdjustModelPerFrictionCoefficient here;
            // pass three repeats the read with the builder. The NullProgressIndicator keeps this
            // early read out of the visible task list.
            HammerUnitSystem hammerUnitSystem = LoadDisplayUnits(null, new NullProgressIndicator());
            domainBuilder.UnitSystem = hammerUnitSystem;
          }
            break;
          
          default:
            // Reader.SkipBlock jumps over an entire top-level block, unlike SkipNextValueInFile,
            // which the loaders use inside a block for a single value.
            Reader.SkipBlock();
            break;
        }
      }
      // Rewinds to the first top-level block code for the next pass.
      Reader.Seek( savePosition, SeekOrigin.Begin );

      while( ( code = ReadCode() ) != 0 )
			{
       	switch( code )
				{
          case ( TYPE_MODEL ):
          {
            LoadModelSettings(domainBuilder, systemData);
          }
          break;

          case ( TYPE_TABLES ):
          {
            LoadTables(tableIDToTableDataMap);
          }
          break;

          default:
            Reader.SkipBlock();
          break;
        }
      }
      // Ends the settings-and-tables task opened before the first pass.
      progressIndicator.IncrementStep();
      progressIndicator.EndTask();

      // Third pass. Blocks are handled in file order, so if the flex units block comes after the
      // nodes and pipes blocks, the friction coefficient adjustment reaches the builder after they
      // were created.
      Reader.Seek( savePosition, SeekOrigin.Begin );
      while( ( code = ReadCode() ) != 0 )
      {
        switch( code )
        {
          case ( TYPE_NODES ):
            // Receives the table map and systemData filled during the second pass.
            LoadNodes(domainBuilder, tableIDToTableDataMap, systemData, progressIndicator, resultingUserNotifications);
            break;

          case ( TYPE_PIPES ):
            LoadPipes(domainBuilder, progressIndicator);
            break;

          case ( TYPE_FLEXUNITS ):
          {
			  // Read a second time, now with the builder, so that
			  // AdjustModelPerFrictionCoefficient can run. The returned unit system was already
			  // applied in pass one and is ignored here.
			  LoadDisplayUnits(domainBuilder, progressIndicator);
          }
            break;
          
          default:
            Reader.SkipBlock();
            break;
        }
      }
    }


    /// <summary>
    /// Reads the model settings block into sysData and then passes sysData to the builder. Every
    /// handled code's value is read even when it isn't stored, because skipping the read would
    /// leave the reader inside the value. Enum-valued settings are assigned only when
    /// Enum.IsDefined accepts the stored int, so an out-of-range value leaves sysData's existing
    /// value in place.
    /// </summary>
    private void LoadModelSettings(IHammerDomainBuilder domainBuilder, HammerSystemData sysData)
    {
      // currently, we aren't using the report panel settings ...
      ArrayList reportPointsList = new ArrayList();
      ArrayList pathNamesList = new ArrayList();
      ArrayList vapourPressureList = new ArrayList();
      ArrayList compositeNodeList = new ArrayList();

      // Report times are kept as keys of this table, each with a null value.
      IDictionary reportPointTimesTable = new Hashtable();
      // Maps each report path name to the ArrayList of pipe labels in that path.
      IDictionary pathTable = new Hashtable();
      IDictionary vapourTable = new Hashtable();
      IDictionary compositeNodeTable = new Hashtable();

      SkipBlockHeader();
      byte code;
      while( ( code = ReadCode() ) != 0 )
      {
        switch( code )
        {
          case ( SETTINGS_NAME ):
            sysData.Title = ReadString();
            break;

          case ( SETTINGS_VERSION ):
            // Both version ints are read into locals; no setting depends on them.
            int version = ReadInt();										// file version
            int versionDetail = ReadInt();
            break;

          case (SETTINGS_DEBUG_LEVEL):
            int lvl = ReadInt();												// debugging
            break;

          case (SETTINGS_INIT_FLOW_CONSISTENCY):
            sysData.InitFlowConsistency = ReadFloat();
            break;

          case (SETTINGS_INIT_HEAD_CONSISTENCY):
            sysData.InitHeadConsistency = ReadFloat();
            break;

          case (SETTINGS_CRITERION):
            sysData.FrictionCriterion = ReadFloat();
            break;

          case (SETTINGS_DECREMENT_ELEVATION):
            sysData.DecrementElevation = ReadFloat();
            break;

          case (SETTINGS_ENABLE_RPT):
            sysData.EnableTextReports = ReadBoolean();
            break;

          case (SETTINGS_SHOW_EXTREME_HEADS_AFTER):
            int extremeHeadsAfterType = ReadInt();
            // The stored int is checked against the enum before the cast, since the cast alone
            // would accept any int.
            if (Enum.IsDefined(typeof(ShowExtremeHeadsAfterEnum), extremeHeadsAfterType))
            {							// defensive programming ...
              sysData.ShowExtremeHeadsAfter = (ShowExtremeHeadsAfterEnum) extremeHeadsAfterType;
            }
            break;

          case (SETTINGS_REPORT_HISTORIES_AFTER):
            sysData.ReportHistoriesAfter = ReadFloat();
            break;

          case (SETTINGS_EXTENDED_CAV):
            sysData.ExtendedCAV = ReadBoolean();
            break;

          case (SETTINGS_FRICTION_FACTOR):
            int transFrictionMethod = ReadInt();
            if (Enum.IsDefined(typeof(TransientFrictionMethodEnum), transFrictionMethod))
            {						// defensive programming ...
              sysData.TransientFrictionMethod = (TransientFrictionMethodEnum) transFrictionMethod;
            }
            break;

          case (SETTINGS_FIRST_TIME_STEP):
            sysData.FirstTimeStep = ReadFloat();
            break;

          case (SETTINGS_LAST_TIME_STEP):
            sysData.LastTimeStep = ReadFloat();
            break;

          case (SETTINGS_KINETIC_VISCOSITY):
            sysData.KinematicViscosity = ReadFloat();
            break;

          case (SETTINGS_HYDROGRAPH_FILE):
            sysData.HydrographFile = ReadString();
            break;
          
          case (SETTINGS_PRECISION):
            sysData.Precision = ReadInt();
            break;

          case (SETTINGS_RUN_DURATION):
            sysData.RunDuration = ReadInt();
            break;

          case (SETTINGS_USERTIMESTEP):
            // The stored string is handed whole to SetUserTimeStepOptions.
            sysData.SetUserTimeStepOptions(ReadString());
            break;

          case (SETTINGS_SPECIFIC_GRAVITY):
            sysData.SpecificGravity = ReadFloat();
            break;

          case (SETTINGS_DURATION_TIME_TYPE):
            int durationTimeTypeID = ReadInt();
            if (Enum.IsDefined(typeof(RunDurationTypeEnum), durationTimeTypeID))
            {							// defensive programming ...
              sysData.RunDurationType = (RunDurationTypeEnum) durationTimeTypeID;
            }
            break;

          case (SETTINGS_WAVE_VELOCITY):
            sysData.WaveVelocity = ReadFloat();
            break;

          case (SETTINGS_UNITS):
            // Read only to move past it; the unit system used by the import comes from the flex
            // units block instead.
            int hammerUnitSystem = ReadInt();
            break;

          case (SETTINGS_PRINT_OUTPUT_LOG):
            sysData.PrintOutputLog = ReadBoolean();
            break;

          case (SETTINGS_REPORT_POINT_TYPE):
            int reportPointType = ReadInt();
            // The stored id is remapped before the enum check. For example, a stored 2 becomes
            // HammerReportPointsEnum.Nodes_Only, and an id outside 0 to 2 becomes -1, which is
            // assigned only if the enum defines it.
            reportPointType = RemapReportPointTypeID(reportPointType);
            if (Enum.IsDefined(typeof(HammerReportPointsEnum), reportPointType))
            {							// defensive programming ...
              sysData.ReportPointType = (HammerReportPointsEnum) reportPointType;
            }
            break;

          case (SETTINGS_REPORT_TIME_TYPE):
            int reportTimeType = ReadInt();
            // Same remap-then-check pattern. For example, a stored 3 becomes
            // HammerReportTimesEnum.Graphics, and an id outside 0 to 3 becomes -1.
            reportTimeType = RemapReportTimeTypeID(reportTimeType);
            if (Enum.IsDefined(typeof(HammerReportTimesEnum), reportTimeType))
            {							// defensive programming ...
              sysData.ReportTimeType = (HammerReportTimesEnum) reportTimeType;
            }
            break;

          case (SETTINGS_REPORT_TIME_PERIOD):
            sysData.ReportTimePeriod = ReadInt();
            break;

          case (SETTINGS_VAPOUR_PRESSURE):
            sysData.VapourPressure = ReadFloat();
            break;

          case (SETTINGS_PRINT_OPENING_CLOSING_POCKETS_IN_LOG):
            sysData.PrintOpeningClosingPocketsInLog = ReadBoolean();
            break;

          case (SETTINGS_PRINT_POINT_HISTORIES):
            // A stored 0 selects All, and every other value selects None.
            int reportPointHistories = ReadInt();
            if (reportPointHistories == 0)
              sysData.PrintPointHistoriesType = ReportPointHistoryTypeEnum.All;
            else
              sysData.PrintPointHistoriesType = ReportPointHistoryTypeEnum.None;

            break;

          case (SETTINGS_REPORT_POINTS):
            // Each list setting opens a nested block. These loaders start with SkipBlockHeader and
            // return after that block's own 0 code, leaving this loop at the next setting.
            LoadReportPoints(reportPointsList);
            break;

          case (SETTINGS_REPORT_TIMES):
            LoadReportTimes(reportPointTimesTable);
            break;

          case (SETTINGS_REPORT_PATHS):
            LoadReportPaths(pathNamesList, pathTable);
            break;

          case (SETTINGS_VAPOUR_PRESSURES):
            LoadVapourPressures(vapourPressureList, vapourTable);
            break;

          case (SETTINGS_LABEL_FONT):
            // Label and display settings like this one are read into locals and dropped; nothing
            // from them reaches sysData.
            string labelFontName = ReadString();
            break;

          case (SETTINGS_DISPLAY_SHORT_LABEL):
            bool displayShortLabel = ReadBoolean();
            break;

          case (SETTINGS_ALLOW_LONG_LABEL):
            bool allowLongLabel = ReadBoolean();
            break;
			
		  case (SETTINGS_ADJUSTMENT_TYPE):
			sysData.AdjustmentType = ReadInt();
			break;

          case (SETTINGS_TRUNCATE_TYPE):
            int truncateType = ReadInt();
            break;

          case (SETTINGS_MAX_CHAR_DISPLAY):
            int maxDispChars = ReadInt();
            break;

          case (SETTINGS_MAX_CHAR_OUTPUT):
            int maxOutputChars = ReadInt();
            break;

          case ( SETTINGS_NORMALIZED_SPECIFIC_GRAVITY ):
            sysData.NormalizedSpecificGravity = ReadFloat();
            break;

          case ( SETTINGS_OUTPUT_SPECIFIC_GRAVITY ):
            sysData.OutputSpecificGravity = ReadFloat();
            break;

          case (SETTINGS_DISPLAY_NODE_LABEL):
            bool displayNodeLabel = ReadBoolean();
            break;

          case (SETTINGS_DISPLAY_PIPE_LABEL):
            bool displayPipeLabel = ReadBoolean();
            break;

          case (SETTINGS_RESET_RESULTS):
            int resetResults = ReadInt();
            break;

          case ( SETTINGS_SHOW_INTERIOR_POINTS ):
            bool showInteriorPoints = ReadBoolean();
            break;
          
          case (SETTINGS_TEXT_SCALE):
            float textScale = ReadFloat();
            break;

          case (SETTINGS_SYMBOL_SCALE):
            float symbolScale = ReadFloat();
            break;

          case (SETTINGS_PIPE_SCALE):
            float pipeScale = ReadFloat();
            break;

          case (SETTINGS_DISPLAY_NODES):
            bool displayNodes = ReadBoolean();
            break;

          case (SETTINGS_DISPLAY_PIPES):
            bool displayPipes = ReadBoolean();
            break;
                    
          case ( SETTINGS_STEADY_STATE_LINEAR ):
            sysData.SteadyStatePumpCurvesLinear = ReadBoolean();
            break;

          case ( SETTINGS_STEADY_STATE_ACCURACY ):
            // The only setting in this block read as a double.
            sysData.SteadyStateAccuracy = ReadDouble();
            break;

          case ( SETTINGS_STEADY_STATE_TRIALS ):
            sysData.SteadyStateTrials = ReadInt();
            break;
			
          case ( SETTINGS_STEADY_STATE_FRICTION_METHOD ):
            int frictionMethod = ReadInt();
            // Checked against HammerFrictionMethod before the cast, as with the other enum
            // settings.
            if( Enum.IsDefined( typeof( HammerFrictionMethod ), frictionMethod ) )
            {
              sysData.SteadyStateFrictionMethod =  ( HammerFrictionMethod ) frictionMethod;
            }
            break;

          case ( SETTINGS_COMPOSITE_NODES ):
              // Groups read here go into the local list and table declared at the top of this
              // method.
              LoadCompositeNodeData( compositeNodeList, compositeNodeTable );
            break;

          case ( SETTINGS_FORCES_X_CONV_FACTOR ):
              sysData.XCoordinateConverFactor = ReadFloat();
            break;

          case ( SETTINGS_FORCES_Y_CONV_FACTOR ):
              sysData.YCoordinateConverFactor = ReadFloat();
            break;

          case ( SETTINGS_FORCES_EXCLUDE_WEIGHT ):
              sysData.ExcludeForceWeight = ReadBoolean();
            break;

          case ( SETTINGS_FORCES_EXCLUDE_PRESSURE ):
              sysData.ExcludeForceOperatingPressure = ReadBoolean();
            break;

          case ( SETTINGS_FORCES_OP_PRESSURE ):
              sysData.FrceOperatingPressure = ReadFloat();
            break;

          case ( SETTINGS_FORCES_TRANSPOSE_Y_Z ):
              sysData.TansposeYandZ = ReadBoolean();
            break;

          case( SETTINGS_COMPOSITE_NODES_REPORT_TYPE ):
              sysData.CompositeNodeReportType = ReadInt();
            break;
        }
      }

      // Only these four collections are attached to sysData. They are assigned after the loop, so
      // an absent block leaves an empty list or table rather than null.
      sysData.Paths        			= pathTable;
      sysData.PathNames         = pathNamesList;
      sysData.ReportPoints 		  = reportPointsList;
      sysData.ReportTimes 		  = reportPointTimesTable;

      // The builder receives sysData once, after the settings block's 0 code has been read.
      domainBuilder.SetSystemData(sysData);
    }
    /// <summary>
    /// Moves the stream to read the next HAMMER data present in the Report panel
    /// </summary>
    private void LoadReportPoints(ArrayList reportPoints)
    {
      // Each point string is split on ':' and the resulting array stored. For example, "N1:5"
      // gives {"N1","5"}, and a string without a colon gives a one-element array.
      SkipBlockHeader();
      byte code;
      while ((code = ReadCode()) != 0)
      {
        if (code == REPORT_POINTS_RP_POINT)
        {
          string label = ReadString();
          string[] data = label.Split(':');
          reportPoints.Add(data);
        }
        else
        {
          // Other codes are stepped over together with their values, so the loop stays aligned on
          // the next code.
          SkipNextValueInFile();
        }

      } // END while( processing items ) ...
    }

    /// <summary>
    /// Moves the stream to read the next HAMMER data present in the Report panel
    /// </summary>
    private void LoadReportTimes(IDictionary reportPointTimesTable)
    {
      SkipBlockHeader();
      byte code;
      while ((code = ReadCode()) != 0)
      {
        if (code == REPORT_TIMES_RT_TIME)
        {
            // A time seen twice is stored once. Contains is checked first because Hashtable.Add
            // throws on a duplicate key.
            int timePointInSec = Reader.ReadInt();
            if ((!reportPointTimesTable.Contains( timePointInSec )))
              reportPointTimesTable.Add(timePointInSec, null);
        }
        else
        {
          SkipNextValueInFile();
        }
		
      } // END while( processing items ) ...
    }

    /// <summary>
    /// Moves the stream to read the next HAMMER data present in the Report panel
    /// </summary>
    private void LoadReportPaths(ArrayList reportPaths, IDictionary pathsTable)
    {
        // Each RP_PATH entry is itself a block holding one name and any number of pipe labels.
        SkipBlockHeader();
        byte code;
        while((code = ReadCode()) != 0)
        {
        if (code == REPORT_PATHS_RP_PATH)
        {
            SkipBlockHeader();

            // create the list of pipes in this path ...
            ArrayList pipes = new ArrayList();
            // The inner loop reuses code and stops at the path block's own 0. The outer loop then
            // reads the next entry of the paths block.
            while ((code = ReadCode()) != 0)
            {
            if (code == REPORT_PATHS_RP_NAME)
            {
            string pathName = ReadString();
            reportPaths.Add(pathName);
            // The same pipes list object is stored under the name, so pipe labels read after the
            // name still show up in the table. A repeated path name makes Hashtable.Add throw
            // ArgumentException, which ends the import.
            pathsTable.Add(pathName, pipes);
            }
            else
            if (code == REPORT_PATHS_RP_PIPE)
            {
                string pipeLabel = ReadString();
                pipes.Add(pipeLabel);
            }
            else
            {
                SkipNextValueInFile();
            }
            } // END while ( processing items ) ...
        }
        else
        {
          SkipNextValueInFile();
        }
        
      } // END while( processing items ) ...
    }

    /// <summary>
    /// Reads the vapour pressure categories.
    /// </summary>
    private void LoadVapourPressures(ArrayList vpCategories, IDictionary vpCategoryTable)
    {
        // Same layout as report paths: each VP_VAPOUR_PRESSURE entry is a block with a name, a
        // pressure and node labels.
        SkipBlockHeader();
        byte code;
        while((code = ReadCode()) != 0)
        {
            if (code == VP_VAPOUR_PRESSURE)
            {
                SkipBlockHeader();
                // One category object per block. It is registered under its name when the name
                // code arrives, and later pressure or node codes still update it because the table
                // holds that same object.
                VapourPressureCategory category = new VapourPressureCategory();
                while ((code = ReadCode()) != 0)
                {
                    if (code == VP_NAME)
                    {
                        string name = ReadString();
                            category.Name = name;
                            vpCategories.Add(name);
                            // A repeated category name makes Hashtable.Add throw
                            // ArgumentException.
                            vpCategoryTable.Add(name, category);
                    }
                    else
                        if (code == VP_PRESSURE)
                    {
                        float vapourPressure = ReadFloat();
                        category.VapourPressure = vapourPressure;
                    }
                    else
                        if (code == VP_NODE)
                    {
                        string nodeLabel = ReadString();
                        category.Add(nodeLabel);
                    }
                    else
                    {
                        SkipNextValueInFile();
                    }

                } // END while( processing items ) ...
            }
            else
            {
                SkipNextValueInFile();
            }

        } // END while( processing items ) ...

    }

    /// <summary>
    /// Reads the composite node groups.
    /// </summary>
    private void LoadCompositeNodeData(ArrayList cnGroups, IDictionary cnGroupTable)
    {
      // Same nested pattern as vapour pressures: each group block carries a name, a hub node name
      // and member node names.
      SkipBlockHeader();
      byte code;
      while ( ( code = ReadCode() ) != 0 )
      {
        if ( code == COMPOSITE_NODES_GROUP )
        {
          SkipBlockHeader();
          CompositeNodeGroup nodeGroup = new CompositeNodeGroup();

          while ( ( code = ReadCode() ) != 0 )
          {
            if ( code == COMPOSITE_NODES_NAME )
            {
              string name = ReadString();
              nodeGroup.Name = name;
              cnGroups.Add( name );
              // Registering the object at name time lets later hub and member codes fill it in
              // place. A repeated group name makes Hashtable.Add throw.
              cnGroupTable.Add( name, nodeGroup );
            }
            else if ( code == COMPOSITE_NODES_HUB_NODE )
            {
              nodeGroup.HubNodeName = ReadString();
            }
            else if ( code == COMPOSITE_NODES_NODE )
            {
              nodeGroup.Add( ReadString() );
            }
            else
            {
              SkipNextValueInFile();
            }
          } // END while( processing items ) ...
        }
      }
    }

    /// <summary>
    /// Reads the nodes and creates the corresponding domain nodes.
    /// </summary>
    private void LoadNodes(IHammerDomainBuilder domainBuilder,
      IDictionary tableIDToTableDataMap,
      HammerSystemData systemData, 
      IProgressIndicator progressIndicator, 
      ArrayList resultingUserNotifications)
    {
      // Reads every node block, builds a typed HammerNodeData for each, and creates domain nodes
      // per type only after the whole block is read. The task ends before CreateDomainNodes, which
      // gets the indicator for its own reporting.
      progressIndicator.AddTask(TextManager.Current["hchd.ReadNodeDataTask"]);
      progressIndicator.IncrementTask();
      progressIndicator.BeginTask(1);

      SkipBlockHeader();
        IDictionary nodeTypeToNodeListMap = new Hashtable();
        byte code;
        while ((code = ReadCode()) != 0)
        {
            if (code == NODES_NODE)
            {
                // Each node block opens with a code and an int node type. The type must be known
                // before LoadNodeData runs, so that the right subclass reads the type-specific
                // parameters.
                SkipBlockHeader();
                ReadCode(); // discard the ID here because we don't do anything with it ...
                int typeID = ReadInt();
            // Types rejected by IsElementTypeHandledInXM only add an Issue notification; the node
            // is still loaded below.
            if (!IsElementTypeHandledInXM(typeID))
            {
                StandardUserNotification userNotification = new StandardUserNotification(
                  -1, NotificationLevel.Issue, MessageKeys.HammerNodeTypeNotation.ToString(),
                  "ProjectFileSource", -1, string.Empty, -1);
                resultingUserNotifications.Add(userNotification);
            }
              // An int not defined in HammerNodeType throws ApplicationException and ends the
              // whole import. ImportHammerFile's finally blocks still exit bulk mode and close the
              // reader.
              if (!Enum.IsDefined(typeof(HammerNodeType), typeID))
                  throw new ApplicationException(TextManager.Current["hdi.UnknownNodeType", typeID.ToString(CultureInfo.CurrentCulture)]);
                // Only types that passed the IsDefined check reach the factory.
                HammerNodeData hammerNodeData = this.CreateHammerNodeDataObject((HammerNodeType)typeID, systemData);
                LoadNodeData(hammerNodeData);
                // Tables from pass two are looked up here by ID, which is why tables are loaded
                // before nodes.
                hammerNodeData.AssignAnyNeededTableData(tableIDToTableDataMap);
                //Add it to the hash table by node type.
                if (!nodeTypeToNodeListMap.Contains(typeID))
                    nodeTypeToNodeListMap.Add(typeID, new ArrayList());
                // Nodes are grouped by type id so the builder gets one list per type. Within each
                // list, file order is kept.
                ArrayList nodeList = (ArrayList)nodeTypeToNodeListMap[typeID];
                nodeList.Add(hammerNodeData);
            }
            else
            {
                //Skip the next value in the file.
                SkipNextValueInFile();
            }
        }
      progressIndicator.IncrementStep();
      progressIndicator.EndTask();;

        //Once we've loaded all the node types now we can create new HAMMER nodes.
        CreateDomainNodes(domainBuilder, nodeTypeToNodeListMap, progressIndicator, resultingUserNotifications);
    }


    /// <summary>
    /// Reads the remaining codes of one node block up to its 0. There is no SkipBlockHeader here
    /// because LoadNodes already consumed the header and the type pair. Ground elevation and code
    /// 10 have no case and go through SkipNextValueInFile, as do any unknown codes.
    /// </summary>
    private void LoadNodeData(HammerNodeData nodeData)
    {
      byte code;
      while ((code = ReadCode()) != 0)
      {
        switch (code)
        {
          case (NODE_CODE_ID):
            nodeData.HammerID = ReadInt();
            break;

          case (NODE_CODE_X):
            nodeData.LocationX = ReadDouble();
            break;

          case (NODE_CODE_Y):
            nodeData.LocationY = ReadDouble();
            break;

          case (NODE_CODE_ELEVATION):
            nodeData.Elevation = ReadFloat();
            break;

          case (NODE_CODE_LABEL):
            nodeData.Label = ReadString();
            break;

          case (NODE_CODE_DESCRIPTION):
            nodeData.Description = ReadString();
            break;

          case (NODE_CODE_STATE):
            nodeData.State = ReadInt();
            break;
          
          case (NODE_CODE_REPORT_PERIOD):
            nodeData.ReportPeriod = ReadFloat();
            break;

          case(NODE_CODE_MAX_HEAD):
            float maxHead = ReadFloat();              // not stored
            break;
          case(NODE_CODE_MIN_HEAD):
            float minHead = ReadFloat();              // not stored
            break;
		  case(NODE_CODE_MAX_PRESSURE):
            float maxPressure = ReadFloat();          // not stored
            break;
		  case(NODE_CODE_MIN_PRESSURE):
            float minPressure = ReadFloat();          // not stored
            break;
		  case(NODE_CODE_MAX_VAP_VOL):
            float maxVapourVolume = ReadFloat();      // not stored
            break;
		  case(NODE_CODE_MAX_AIR_VOL):
            float maxAirVolume = ReadFloat();         // not stored
            break;

          case( NODE_CODE_PREV_PRESET ):
            string presetIndex = ReadString();        // not stored
            break;

          case (NODE_CODE_PARAMS):
            // The nested parameters are read by the node data object itself through the same
            // reader. It has to leave the position just after them so that this loop resumes at
            // the next code.
            nodeData.LoadNodeSpecificParameters(Reader);
            break;

          default:
            SkipNextValueInFile();
            break;

        }
      }
    }


    /// <summary>
    /// Picks the HammerNodeData subclass for the node type. Junction, and any type without a case,
    /// get the base class carrying the type. SAV and SRV share one class, and only InlineValves
    /// receives systemData.
    /// </summary>
    private HammerNodeData CreateHammerNodeDataObject(HammerNodeType nodeType, HammerSystemData systemData)
    {
      switch (nodeType)
      {
        case (HammerNodeType.Junction):
                return new HammerNodeData(nodeType);
        case HammerNodeType.Consumption:
                return new ConsumptionNodeData();
        case HammerNodeType.DeadEnd:
                return new DeadEndNodeData();
        case HammerNodeType.PeriodicHeadFlow:
                return new PeriodicHeadFlowNodeData();
        case HammerNodeType.Ameteur:
                return new ManholeNodeData();
        case HammerNodeType.Reservoir:
                return new ReservoirNodeData();        
        case HammerNodeType.Orifice:
                return new OrificeToAtmosphere();
        case HammerNodeType.InlineOrificeAtEndOfBranch:
                return new OrificeAtBranchEndNodeData();
        case HammerNodeType.InlineOrifice:
                return new OrificeBetween2Pipes();
        case HammerNodeType.Weir:
                return new WeirBetween2Pipes();
        case HammerNodeType.RatingCurve:
                return new RatingCurveNodeData();

        case HammerNodeType.BlindFlang:
                return new ValveToAtmosphereNodeData();        
        case HammerNodeType.CheckValve:
                return new CheckValveBetween2PipesNodeData();
        case HammerNodeType.CheckValvePipeWye:
                return new CheckValveAtWyeNodeData();
        case HammerNodeType.InlineValves:
                return new VariousValveTypeNodeData(systemData);

        case HammerNodeType.LinearValveChanger:
                return new ValveWithLinearAreaChangeNodeData();
        case HammerNodeType.AirValve:
                return new AirValveNodeData();
        case HammerNodeType.AirVacuumInlineValve:
                return new AirValveBetween2PipesNodeData();

        case HammerNodeType.SurgeTank:
                    return new SurgeTankNodeData();        
        case HammerNodeType.DifferentialSurgeTank:
                    return new DifferentialSurgeTankNodeData();                
        case HammerNodeType.VariableAreaSurgeTank:
                    return new VariableAreaSurgeTank();
        case HammerNodeType.GasVessel:
                    return new GasVesselNodeData();
        case HammerNodeType.RuptureDisk:
                    return new RuptureDiskNodeData();

        case HammerNodeType.VariablePumpShutAfterDelay:
                    return new PumpShutAfterDelayNodeData();        
        case HammerNodeType.ConstantSpeedPumpWithCurveFromReservoir:
                    return new ConstantPumpWithNoPumpCurveNodeData();
        case HammerNodeType.ConstantSpeedPumpWithNoPumpCurveFromReservoir:
                    return new ConstantPumpAtReservoir();
        case HammerNodeType.ConstantSpeedPump:
                    return new ConstantPumpWithCurveNodeData();        
        case HammerNodeType.VariableSpeedPumpWithFullCurve:
                    return new VariableSpeedPumpNodeData();
        case HammerNodeType.Turbine:
                    return new TurbineNodeData();        
        case HammerNodeType.SAV:
        case HammerNodeType.SRV:
                    return new SAV_SRVNodeData();        

      }
      return new HammerNodeData(nodeType);
    }


    /// <summary>
    /// Hands each type's list to the builder in one CreateNodes call. Hashtable enumeration order
    /// is not defined, so node types can reach the builder in an order that differs from the file.
    /// </summary>
    private void CreateDomainNodes(IHammerDomainBuilder domainBuilder, IDictionary nodeTypeToNodeListMap, IProgressIndicator progressIndicator, ArrayList resultingUserNotifications)
    {
      IDictionaryEnumerator nodeTypes = nodeTypeToNodeListMap.GetEnumerator();
      while (nodeTypes.MoveNext())
      {
        HammerNodeType nodeType = (HammerNodeType)nodeTypes.Key;
        ArrayList nodeDataList = (ArrayList)nodeTypes.Value;
        domainBuilder.CreateNodes(nodeType, nodeDataList, progressIndicator, resultingUserNotifications);
      }
    }


    /// <summary>
    /// Collects every pipe block into one list and passes it to CreatePipes in a single call.
    /// Unlike nodes, pipes are not grouped, so they keep their file order.
    /// </summary>
    private void LoadPipes(IHammerDomainBuilder domainBuilder, IProgressIndicator progressIndicator)
    {
      progressIndicator.AddTask(TextManager.Current["hchd.ReadPipeDataTask"]);
      progressIndicator.IncrementTask();
      progressIndicator.BeginTask(1);

      SkipBlockHeader();
      ArrayList pipeDataList = new ArrayList();
      byte code;
      while ((code = ReadCode()) != 0)
      {
        if( code == (PIPES_PIPE) )
        {
          // Each pipe has its own block header. LoadPipeData then reads that pipe's codes up to
          // the block's 0.
          SkipBlockHeader();
          HammerPipeData hammerPipeData = new HammerPipeData();
          LoadPipeData(hammerPipeData);
          pipeDataList.Add(hammerPipeData);
        }
        else
        {
          SkipNextValueInFile();
        }
      }
      progressIndicator.IncrementStep();
      progressIndicator.EndTask();;

      // Runs after all pipes are read and the task has ended; the builder gets the indicator for
      // its own reporting.
      domainBuilder.CreatePipes(pipeDataList, progressIndicator);
    }


     /// <summary>
     /// Reads one pipe's codes into pipeData, so codes that are absent leave the object's defaults.
     /// Friction is kept in two fields: PIPE_FRICTION_COEFF fills the Darcy value and
     /// PIPE_HIDDEN_COEFF_C the Hazen value.
     /// </summary>
     private void LoadPipeData(HammerPipeData pipeData)
    {
      byte code;
      while ((code = ReadCode()) != 0)
      {
        switch (code)
        {
          case (PIPE_ID):
            pipeData.HammerID = ReadInt();
            break;
          case (PIPE_LABEL):
            pipeData.Label = ReadString();
            break;
          case (PIPE_DESCRIPTION):
            pipeData.Description = ReadString();
            break;
          case (PIPE_CHECK_VALVE):
            pipeData.HasCheckValve =  ReadBoolean();
            break;
          case (PIPE_REPORT_PERIOD):
            pipeData.ReportPeriod = ReadFloat();
            break;
          case (PIPE_LENGTH):
            pipeData.Length = ReadFloat();
            break;
          case (PIPE_DIAMETER):
            pipeData.Diameter = ReadFloat();
            break;
          case (PIPE_FRICTION_COEFF):
            pipeData.FrictionCoeffDarcy = ReadFloat();
            break;
          case (PIPE_HIDDEN_COEFF_C):
            pipeData.FrictionCoeffHazen = ReadFloat();
            break;
          case (PIPE_WAVE_VELOCITY):
            pipeData.WaveVelocity = ReadFloat();
            break;
          case (PIPE_INIT_FLOW):
            pipeData.InitFlow = ReadFloat();
            break;
          case (PIPE_HEAD_1):
            pipeData.HeadAtStartNode = ReadFloat();
            break;
          case (PIPE_HEAD_2):
            pipeData.HeadAtStopNode = ReadFloat();
            break;
          case (PIPE_FROM_NODE_LABEL):
            pipeData.FromNodeLabel = ReadString();
            break;
          case (PIPE_TO_NODE_LABEL):
            pipeData.ToNodeLabel = ReadString();
            break;
          case (PIPE_PREV_PRESET):
            pipeData.PrevPreset = ReadString();
            break;

          case (PIPE_PIPE_COLOR_DATA):
            // The color block is read and discarded; nothing from it reaches pipeData.
            LoadPipeColor();
            break;

          case (PIPE_MATERIAL):
            pipeData.HammerMaterialID = ReadInt();
            break;

          case (PIPE_ROUGHNESS_HEIGHT):
            // Copied exactly as read; no unit conversion happens in this method.
            pipeData.RoughnessHeightInInches = ReadFloat();
            break;

          case(PIPE_USE_ROUGHNESS_HEIGHT):
            pipeData.UseRoughnessHeight = ReadBoolean();
            break;

        default:
          SkipNextValueInFile();
          break;
        }
      }
    }


    /// <summary>
    /// Steps through a pipe's color block without keeping any values. For the two array codes the
    /// counts come first, and the payload is passed with a Seek of the count times 4 bytes. For
    /// example, 10 weights skip 40 bytes, and 3 rows by 5 columns skip 60 bytes.
    /// </summary>
    private void LoadPipeColor()
    {
      SkipBlockHeader();
      byte code;
      while ((code = ReadCode()) != 0)
      {
        switch (code)
        {
          case (PIPE_COLOR_POINT_WEIGHT):
            SkipBlockHeader();
            int numColors = Reader.ReadRawInt32();
            // The seek is relative to the current position, which is just past the count.
            Reader.Seek(numColors * 4, SeekOrigin.Current);
            break;
          case (PIPE_COLOR_POINT_DATA):
            SkipBlockHeader();
            int numRows  = Reader.ReadRawInt32();
            int numCols  = Reader.ReadRawInt32();
            // The size is rows times columns times 4, computed in int arithmetic.
            Reader.Seek(numRows * numCols * 4, SeekOrigin.Current);
            break;
          case (PIPE_COLOR_MAX_HEAD):
          case (PIPE_COLOR_MIN_HEAD):
          case (PIPE_COLOR_MAX_FLOW):
          case (PIPE_COLOR_MIN_FLOW):
          case (PIPE_COLOR_MAX_VAP_VOL):
          case (PIPE_COLOR_MAX_AIR_VOL):
          case (PIPE_COLOR_MAX_PRESSURE):
          case (PIPE_COLOR_MIN_PRESSURE):
          case (PIPE_COLOR_MAX_VELOCITY):
          case (PIPE_COLOR_MIN_VELOCITY):
            // Each of these min and max codes carries one float, which is read and dropped.
            ReadFloat();
            break;
          default:
            SkipNextValueInFile();
            break;
        }
      }
    }

    private void LoadGraphics()
    {
      // For each code in the graphics block, it steps over an item header and reads an item code
      // and an int id; the id is kept only in a local.
      SkipBlockHeader();
      byte code;
      while ((code = ReadCode()) != 0)
      {
        SkipBlockHeader();
        ReadCode();	// item
			  int itemID = ReadInt();
      }
    }

    // --> Currently this method is UNUSED since we aren't using the ColorMap in X/M 7.0 at this time ...
    // --> It might come back at some point so we aren't removing this code ...
    private void LoadColorMap()
    {
		// Every field is read and dropped; the nested color map data block is handed to
		// LoadColorMapData.
		SkipBlockHeader();
		byte code;
		while ((code = ReadCode()) != 0)
		{
			switch (code)
			{
				case ( CM_PIPE_MAP_TYPE ):
					 ReadInt();
					break;

				case ( CM_NODE_MAP_TYPE ):
					 ReadInt();
					break;

			  case ( CM_HAS_PRESSURE ):
					 ReadBoolean();
					break;

			  case ( CM_HAS_VELOCITY ):
					 ReadBoolean();
					break;

			  case ( CM_HAS_WAVE_ADJUSTMENT ):
					 ReadBoolean();
					break;
			  case ( CM_HAS_LENGTH_ADJUSTMENT ):
					 ReadBoolean();
					break;

			  case ( CM_COLOR_MAP_DATA ):
				LoadColorMapData();
				break;

				default:
				  SkipNextValueInFile();
				  break;
			}
		}
    }


    /// <summary>
    /// Reads a color map data block. Its color ramp entry opens a block of ramp fields, whose color
    /// data entry opens a further block of percent and color entries. All three levels share the
    /// code variable, and each inner loop stops at its own 0 before the enclosing loop reads its
    /// next code.
    /// </summary>
    private void LoadColorMapData()
    {
			SkipBlockHeader();
			byte code;
			while ((code = ReadCode()) != 0)
			{
				switch (code)
				{
					case ( CMD_TYPE ):
							 ReadInt();
							break;

					case ( CMD_SCALE_TYPE ):
							 ReadInt();
							break;

					case ( CMD_DEF_MIN_VALUE ):
							 ReadFloat();
							break;

					case ( CMD_DEF_MAX_VALUE ):
							 ReadFloat();
							break;

					case ( CMD_MIN_VALUE ):
							 ReadFloat();
							break;

					case ( CMD_MAX_VALUE ):
							 ReadFloat();
							break;

					case ( CMD_MIN_PERCENT ):
							 ReadInt();
							break;

					case ( CMD_MAX_PERCENT ):
							 ReadInt();
							break;

          case ( CMD_ENABLE_GRADIENT ):
              ReadBoolean();
            break;

					case ( CMD_COLOR_RAMP ):
					{
							SkipBlockHeader();
							while ((code = ReadCode()) != 0)
							{
								switch (code)
								{
									case ( CR_NAME ):
											 ReadString();
											break;
									case ( CR_IS_SYSTEM ):
											 ReadBoolean();
											break;

									case ( CR_COLOR_DATA ):
									{
										SkipBlockHeader();
										while ((code = ReadCode()) != 0)
										{
											switch (code)
											{
												case ( CRD_PERCENT ):
														 ReadInt();
														break;

												case ( CRD_COLOR ):
													// Consumes the four raw floats of one color through
													// ReadColor.
													ReadColor();
													break;

												default:
												  SkipNextValueInFile();
												  break;
											}
										}
									}
									break;

									default:
									  SkipNextValueInFile();
									  break;
								}
							}
					 }
					 break;

					 default:
						 SkipNextValueInFile();
						 break;

				}
			}
    }


    /// <summary>
    /// Reads each T_TABLE entry of the tables block into tableIDToTableDataMap through LoadTable;
    /// other codes are skipped.
    /// </summary>
    private void LoadTables( IDictionary tableIDToTableDataMap )
    {
      SkipBlockHeader();
      byte code;
      while((code = ReadCode()) != 0)
			{
				if( code == T_TABLE )
					LoadTable(tableIDToTableDataMap);
				else
					SkipNextValueInFile();
			}
    }


    /// <summary>
    /// Builds one HammerTableData and stores it under its HammerID. The object is created when
    /// TABLE_ID is read, and item entries are added to that object, so the ID code must come before
    /// the items block.
    /// </summary>
    private void LoadTable( IDictionary tableIDToTableDataMap )
    {
      SkipBlockHeader();
      HammerTableData tableData = null;
     	byte ID_from_file;
      while ((ID_from_file = ReadCode()) != 0)
      {
        switch(ID_from_file)
        {
          case ( TABLE_ID ):
            int hammerID = ReadInt();
            tableData = new HammerTableData(hammerID);
            break;

          case ( TABLE_NAME ):
            // The table name is read to move past it and is not kept.
            ReadString();
            break;

          case ( TABLE_ITEMS ):
          {
            SkipBlockHeader();
            while ((ID_from_file = ReadCode()) != 0)
            {
              // Each item is its own block holding an X and a Y entry.
              if( ID_from_file == TABLE_I_ITEM )
                LoadTableEntries(tableData);
              else
			          SkipNextValueInFile();
            }
          }
          break;

          default:
  				  SkipNextValueInFile();
  				  break;
        }
      }

      // A table without an ID code is not added. A repeated ID makes Hashtable.Add throw
      // ArgumentException.
      if (tableData != null)
        tableIDToTableDataMap.Add(tableData.HammerID, tableData);
    }


    /// <summary>
    /// Reads one X/Y item. When only one coordinate is present, the other stays 0; for example, an
    /// item with only X = 2.5 adds the point (2.5, 0).
    /// </summary>
    private void LoadTableEntries(HammerTableData tableData)
    {
      SkipBlockHeader();
      float xValue = 0;
      float yValue = 0;
      bool hasXValue = false;
      bool hasYValue = false;

      byte ID_from_file;
      while ((ID_from_file = ReadCode()) != 0)
      {
        switch(ID_from_file)
        {
          case ( TABLE_ENTRY_X ):
            xValue = ReadFloat();
            hasXValue = true;
            break;

          case ( TABLE_ENTRY_Y ):
            yValue = ReadFloat();
            hasYValue = true;
            break;

          default:
            SkipNextValueInFile();
            break;
        }
      }
      //If neither the x nor the y value was read, don't add the data to the table entry.
      if (hasXValue || hasYValue)
      tableData.AddTableEntry(xValue, yValue);
    }


    /// <summary>
    /// Steps through the legends block. Each L_LEGENDS entry is a nested block whose values are all
    /// skipped.
    /// </summary>
    private void LoadLegends()
    {
      SkipBlockHeader();
      byte code;
      while ((code = ReadCode()) != 0)
      {
        switch (code)
        {
          case ( L_LEGENDS ):
            SkipBlockHeader();
            while ((code = ReadCode()) != 0)
            {
              SkipNextValueInFile();
            }
          break;
        }
      }
    }

    /// <summary>
    /// Reads the unit system, loads any necessary values into domainBuilder.UnitSystem and returns the unit system.
    /// </summary>
    private HammerUnitSystem LoadDisplayUnits(IHammerDomainBuilder domainBuilder, IProgressIndicator progressIndicator)
    {
      progressIndicator.AddTask(TextManager.Current["hchd.LoadDisplayUnitsTask"]);
      progressIndicator.IncrementTask();
      progressIndicator.BeginTask(1);

      // The starting value is returned when the block has no UNIT_SYSTEM entry. If it has several,
      // the last one read wins.
      HammerUnitSystem hammerUnitSystem = HammerUnitSystem.HammerUSUnitCustomary;
      SkipBlockHeader();
      byte code;
      while ((code = ReadCode()) != 0)
      {
        switch (code)
        {
          case (UNIT_DATA):
            SkipBlockHeader();
            // These fields are reset for each UNIT_DATA block. Precision and the scientific
            // notation flag are read but are not used outside this loop.
            int unitType = 0, unitIndex = 0, unitPrecision = 0;
						while ( ( code = ReadCode() ) != 0 )
						{
							switch ( code )
							{
								case ( FLEXUNIT_TYPE ):
									unitType = ReadInt();
									break;
								case ( FLEXUNIT_INDEX ):
									unitIndex = ReadInt();
									break;
								case ( FLEXUNIT_PRECISION ):
									unitPrecision = ReadInt();
									break;
								case ( FLEXUNIT_SCIENTIFIC_NOTATION ):
									 bool useScientificNotation = ReadBoolean();
									break;
							}
						}
            //Hack check the friction coefficient flexunit.
            if (unitType == FLEXUNIT_TYPE_FRICTION_COEFFICIENT && Enum.IsDefined(typeof(HammerFrictionCoeffUnit), unitIndex))
						{
              // Enum.ToObject converts the index only after IsDefined has accepted it; entries of
              // any other type are ignored. The builder call is skipped when domainBuilder is
              // null, as in the first pass of LoadFileData and in ReadUnitSystem.
              HammerFrictionCoeffUnit frictionCoeffUnit = (HammerFrictionCoeffUnit)Enum.ToObject(typeof(HammerFrictionCoeffUnit), unitIndex);
              if (domainBuilder != null)
                domainBuilder.AdjustModelPerFrictionCoefficient(frictionCoeffUnit);
            }
            break;

          case (UNIT_SYSTEM):
            // Cast straight from the stored int with no IsDefined check, so any stored value
            // becomes the result.
            hammerUnitSystem = (HammerUnitSystem) ReadInt();
            break;

          default:
            SkipNextValueInFile();
            break;

        }
      }
      progressIndicator.IncrementStep();
      progressIndicator.EndTask();
      return hammerUnitSystem;
    }
    #endregion


    #region High Level IO methods.

    /// <summary>
    /// Moves the current position of the reader past the start of block delimiter.
    /// </summary>
    private void SkipBlockHeader()
    {
      // Every nested loader calls this before its code loop; the loop then relies on ReadCode
      // returning 0 at the end of the block.
      Reader.SkipBlockHeader();
    }

    /// <summary>
    /// Used when a block's value is not needed.  This method determines the correct number
    /// of bytes to read past and does it.
    /// </summary>
    private void SkipNextValueInFile()
    {
      // Every loader's default branch depends on this to keep its loop aligned on the next code.
      Reader.SkipNextValueInFile();
    }

    #endregion //high level file IO


    #region Single Unit IO methods.


    /// <summary>
    /// Reads and returns a <see cref="byte"/> from the file.
    /// </summary>
    /// <returns><see cref="byte"/> pulled from the file.</returns>
    private byte ReadCode()
    {
      // A returned 0 is what ends every code loop in this class.
      return Reader.ReadCode();
    }

    /// <summary>
    /// Reads and returns a <see cref="long"/> from the file.
    /// </summary>
    /// <returns><see cref="long"/> pulled from the file.</returns>
    private long ReadLong()
    {
      return Reader.ReadLong();
    }


    /// <summary>
    /// Reads and returns an <see cref="int"/> from the file.
    /// </summary>
    /// <returns><see cref="int"/> pulled from the file.</returns>
    private int ReadInt()
    {
      return Reader.ReadInt();
    }


    /// <summary>
    /// Reads and returns a <see cref="float"/> from the file.
    /// </summary>
    /// <returns>The <see cref="float"/> being read.</returns>
    private float ReadFloat()
    {
      return Reader.ReadFloat();
    }
      
    /// <summary>
    /// Reads and returns a <see cref="double"/>.
    /// </summary>
    /// <returns><see cref="double"/> pulled from the file.</returns>
    private double ReadDouble()
    {
      return Reader.ReadDouble();
    }

    

    /// <summary>
    /// Reads and returns a <see cref="string"/> from the file.
    /// </summary>
    /// <returns><see cref="string"/> pulled from the file.</returns>
    private string ReadString()
    {
      return Reader.ReadString();
    }


    /// <summary>
    /// Reads and returns a <see cref="bool"/> from the file.
    /// </summary>
    /// <returns><see cref="bool"/> pulled from the file.</returns>
    private bool ReadBoolean()
    {
      return Reader.ReadBoolean();
    }


    /// <summary>
    /// Only stubbed out for now.  Gobbles up a color.
    /// </summary>
    private uint ReadColor()
    {
      // Four raw floats per color. The return value is always 0, and the only caller ignores it.
      Reader.ReadRawFloat();
      Reader.ReadRawFloat();
      Reader.ReadRawFloat();
      Reader.ReadRawFloat();
      return 0;
    }

    #endregion //low level file IO

    #region upgrade remapping methods

    // remap old reporting point types to new reporting point types ...
    private int RemapReportPointTypeID(int typeId)
    {
      // Maps the stored report point type to the current enum value; for example, 1 becomes
      // Interior_EvenSpacing. Anything other than 0, 1 or 2 returns -1, which is then left to
      // Enum.IsDefined in LoadModelSettings.
      switch (typeId)
      {
        case 0 :								// old - EQUAL_SPACING
          return (int) HammerReportPointsEnum.Interior_UserSpecified;
          
        case 1 :								// old - EVEN_SPACING
          return (int) HammerReportPointsEnum.Interior_EvenSpacing;
          
        case 2 :								// old - NODES_ONLY
          return (int) HammerReportPointsEnum.Nodes_Only;   
          
        default :
          return -1;
      } // END switch ( typeId ) ...
    }


    // remap old reporting time types to new reporting time types ...
    private int RemapReportTimeTypeID(int typeId)
    {
      // Same kind of mapping for report time types; for example, 0 becomes StepInterval. Anything
      // other than 0 to 3 returns -1.
      switch (typeId)
      {
        case 0 :								// old - EACH_TIME_STEP
          return (int) HammerReportTimesEnum.StepInterval;
          
        case 1 :								// old - EVEN_SPACING
          return (int) HammerReportTimesEnum.EvenInterval;
          
        case 2 :								// old - USER_SPECIFIED
          return (int) HammerReportTimesEnum.UserSpecified;
          
        case 3 :								// old - GRAPHICS_DATA
          return (int) HammerReportTimesEnum.Graphics;
          
        default :
          return -1;
      }
    }

    #endregion

    /// <summary>
    /// Returns false only for Ameteur and InlineOrificeAtEndOfBranch. LoadNodes adds an Issue
    /// notification for those types but still imports them.
    /// </summary>
    private bool IsElementTypeHandledInXM(int elementType)
    {
        if ( elementType == (int) HammerNodeType.Ameteur ||
             elementType == (int) HammerNodeType.InlineOrificeAtEndOfBranch )
        {
            return false;
        }
        return true;
    }


    ///<summary>Just a generalized way for the Hammer adapter service that isn't dependent on this class' implementation.</summary>
    ///<remarks>
    ///Returns the unit type of the file as contained in the UNITS block or <see cref="UnitSystem.UsCustomary"/> 
    ///if the UNITS block is missing or otherwise unavailable.
    ///</remarks>
    private UnitSystem ReadUnitSystem()
    {
      // Scans top-level blocks, skipping each whole block with Reader.SkipBlock, until it reaches
      // the flex units block. Only HammerUnitSystem.SIUnit_cm maps to UnitSystem.Si. Any other
      // stored system gives UsCustomary, as does a file with no flex units block.
      UnitSystem unitSystem = UnitSystem.UsCustomary;
      bool unitsRead = false;

      byte code;
      while( ( ( code = ReadCode() ) != 0 ) && !unitsRead )
      {
        switch(code)
        {
          case ( TYPE_FLEXUNITS ):
          {
            // No builder and a NullProgressIndicator are passed, because only the unit system is
            // wanted here.
            HammerUnitSystem hammerUnitSystem = LoadDisplayUnits(null, new NullProgressIndicator());
            if (hammerUnitSystem == HammerUnitSystem.SIUnit_cm)
              unitSystem = UnitSystem.Si;
            unitsRead = true;
          }
            break;
          
          default:
            Reader.SkipBlock();
            break;
        }
      }

      return unitSystem;
    }

    /// <summary>
    /// Null until a public entry point opens a file, and null again after the public ReadUnitSystem
    /// returns.
    /// </summary>
    private HammerFileIOReader Reader
    {
      get
      {
        return m_Reader;
      }
    }


  }

}
