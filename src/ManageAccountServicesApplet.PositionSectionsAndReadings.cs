/*
 * Builds the service-position part of the account services applet for one address, position and
 * asset type (water, sewer or storm) by loading meter readings, meter details and, for water only,
 * route information. It then either renders them into a swapped-in user control or adds them as
 * one row of a DataTable that is bound to a position grid. GetMeterReadingDetails returns a
 * two-element list, date first and reading second. RenderServicePositionSections and
 * BuildAccountServicePositionDataTable read index 0 of those lists. Both of them resolve a final
 * reading date through GetFinalMeterDateTime before calling GetMeterDetails with it, so that call
 * order is fixed. PopulateMeterReadingsGrid fills the readings grid and then calls
 * PopulateTrackRead to attach tracked-reading and bill keys; every method adds each outcome into a
 * Result with += and runs its later steps only while that Result is still successful.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Water;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.Property;

namespace Welririx.Billing
{
    public partial class ManageAccountServicesApplet : InfoViewerApplet
    {
        #region Methods

        /// <summary>
        /// Loads one meter reading by key for the given asset type and returns its date at index 0
        /// and its reading at index 1 of p_alReadingDetails. When the load fails or finds no row,
        /// index 0 holds NullDefault.DateTimeDefault and index 1 holds -1, so callers can test the
        /// date for a missing reading. The list stays empty when the component cannot be created,
        /// or when the asset type is not water, sewer or storm; in that last case the result is
        /// still Success.
        /// </summary>
        private Result GetMeterReadingDetails(
            Int32 p_iReadingKey,
            ServiceDefinitionAssetType p_eAssetType,
            out ArrayList p_alReadingDetails)
        {
            Result theResult = Result.Success;
            // The out list is created fresh on each call, so whatever the caller's variable held
            // before is replaced.
            p_alReadingDetails = new ArrayList();

            // Determine the type of asset selected

            // SERVICEAREA_WATER
            if (p_eAssetType.Equals(ServiceDefinitionAssetType.Water))
            {
                // Create a new object of type MeterReading
                IMeterReading theMeterReading = NewComponent(_WATERMETERREADINGMoniker, CurrentUser) as IMeterReading;

                // The as-cast yields null when NewComponent does not return a water IMeterReading
                // for this moniker; that case is reported as an error below instead of loading.
                if (theMeterReading != null)
                {
                    // The key has to be set before LoadByKey, because the load reads the record
                    // identified by it.
                    theMeterReading.ReadingKey = p_iReadingKey;

                    // The load outcome is added into theResult, so a failed load makes the whole
                    // method report failure even though placeholder details are still added below.
                    theResult += theMeterReading.LoadByKey();

                    // IsNoDataFound is checked apart from IsSuccess, so a successful call that
                    // found no record gets the same placeholder pair as a failed one.
                    if (theResult.IsSuccess && !theResult.IsNoDataFound)
                    {
                        p_alReadingDetails.Add(theMeterReading.ReadingDateTime);
                        p_alReadingDetails.Add(theMeterReading.Reading);

                    }
                    else
                    {
                        // Placeholder pair: the default date marks a missing reading and -1 stands
                        // in for the value. For example, a key with no stored reading gives
                        // {NullDefault.DateTimeDefault, -1}.
                        p_alReadingDetails.Add(NullDefault.DateTimeDefault);
                        p_alReadingDetails.Add(-1);
                    }
                }
                else
                {
                    // Error code 0 identifies the creation failure; no entries are added to
                    // p_alReadingDetails on this path.
                    theResult += new Result(
                        this,
                        0,
                        ResultSeverity.Error,
                        "Unable to create object Water.MeterReading in GetMeterReadingDetails()."
                    );
                }
            }
            // SERVICEAREA_SEWER
            else if (p_eAssetType.Equals(ServiceDefinitionAssetType.Sewer))
            {
                // Create a new object of type MeterReading
                AssetManagement.Sewer.IMeterReading theMeterReading = NewComponent(_SEWERMETERREADINGMoniker, CurrentUser) as AssetManagement.Sewer.IMeterReading;

                // The sewer branch follows the same create, set key, load and fill sequence as the
                // water branch, using the sewer meter reading interface.
                if (theMeterReading != null)
                {
                    theMeterReading.ReadingKey = p_iReadingKey;

                    theResult += theMeterReading.LoadByKey();

                    // The same no-data rule as for water applies: a missing sewer record yields
                    // the default date and -1.
                    if (theResult.IsSuccess && !theResult.IsNoDataFound)
                    {
                        p_alReadingDetails.Add(theMeterReading.ReadingDateTime);
                        p_alReadingDetails.Add(theMeterReading.Reading);

                    }
                    else
                    {
                        p_alReadingDetails.Add(NullDefault.DateTimeDefault);
                        p_alReadingDetails.Add(-1);
                    }
                }
                else
                {
                    theResult += new Result(
                        this,
                        0,
                        ResultSeverity.Error,
                        "Unable to create object Sewer.MeterReading in GetMeterReadingDetails()."
                    );
                }

            }
            // SERVICEAREA_STORM
            else if (p_eAssetType.Equals(ServiceDefinitionAssetType.Storm))
            {
                // Create a new object of type MeterReading
                AssetManagement.Storm.IMeterReading theMeterReading = NewComponent(_STORMMETERREADINGMoniker, CurrentUser) as AssetManagement.Storm.IMeterReading;

                // The storm branch repeats the same sequence through the storm meter reading
                // interface and uses the same placeholders.
                if (theMeterReading != null)
                {
                    theMeterReading.ReadingKey = p_iReadingKey;

                    theResult += theMeterReading.LoadByKey();

                    if (theResult.IsSuccess && !theResult.IsNoDataFound)
                    {
                        p_alReadingDetails.Add(theMeterReading.ReadingDateTime);
                        p_alReadingDetails.Add(theMeterReading.Reading);

                    }
                    else
                    {
                        p_alReadingDetails.Add(NullDefault.DateTimeDefault);
                        p_alReadingDetails.Add(-1);
                    }
                }
                else
                {
                    theResult += new Result(
                        this,
                        0,
                        ResultSeverity.Error,
                        "Unable to create object Storm.MeterReading in GetMeterReadingDetails()."
                    );
                }
            }

            // An asset type outside the three handled ones reaches this point with Success and an
            // empty list.
            return theResult;
        }
        /// <summary>
        /// Renders one service position section: it adds a container to the DynamicGUI, swaps the
        /// positions user control into it, and renames the group area with an ID specific to the
        /// address and position. It then fills the meter, route and readings controls. Each step
        /// runs only while theResult is successful, and the swap is committed with ToWindowObjects
        /// at the very end. The reading detail lists are expected in the shape
        /// GetMeterReadingDetails produces, with the date at index 0. p_iControlTabIndex is passed
        /// by ref into SetControlsIDAndValues so the tab index carries across successive sections.
        /// </summary>
        private Result RenderServicePositionSections(DynamicGUI p_dgAccountServices,IAccountServicePosition acctSrvPos,
            IAddress p_objAddress,
            Int32 p_iPositions,
            ServiceDefinitionAssetType p_eAssetType,
            DateTime p_dtStartdateTime,
            DateTime p_dtStopDateTime,
            ArrayList p_alInitialReadingDetails,
            ArrayList p_alFinalReadingDetails,
            ref Int16 p_iControlTabIndex)
        {
            Result theResult = Result.Success;

            ArrayList alTemp = new ArrayList();

            // The address key and position are joined as text; for example, address key 1234 and
            // position 2 give "12342". This value suffixes the group area ID and is handed to
            // SetControlsIDAndValues.
            string containerID = Converter.CastToString(p_objAddress.AddressKey) + Converter.CastToString(p_iPositions);

            #region Add userControlContainer to DynamicGUI
            UserControlContainer uccServicePos = null;

            // Without a DynamicGUI no container is created, but the swap below still runs against
            // the "uccServicePos" name.
            if (p_dgAccountServices != null)
            {
                uccServicePos = new UserControlContainer();

                uccServicePos.ID = "uccServicePos";
                uccServicePos.Style.Add("position", "relative");
                uccServicePos.FollowsBottomEdge = true;
                uccServicePos.Width = Unit.Pixel(651);
                uccServicePos.ResizesToContent = true;
                // Static client ID mode makes the rendered client id equal the plain ID
                // "uccServicePos", which is the name the swap below targets.
                uccServicePos.ClientIDMode = System.Web.UI.ClientIDMode.Static;

                theResult += p_dgAccountServices.AddUserContrlContainer(uccServicePos);
            }
            #endregion

            // theSwap is only null when the swap was skipped, and that happens only after a
            // failure. ToWindowObjects runs only on success, so it never receives the null value.
            CmdSwapView theSwap = null;
            if (theResult.IsSuccess)
            {
                theResult += SwapView(
                    "uccServicePos",
                    PagePath + _ACCOUNTSERVICEPOSITIONSPage,
                    out theSwap);
            }

            // This is reached both when adding the container failed and when the swap itself
            // failed; error code 1 marks either case.
            if (!theResult.IsSuccess)
            {
                theResult += new Result(
                    this,
                    1,
                    ResultSeverity.Error,
                    "Unable to perform swap operation in RenderServicePositionSections()."
                );
            }

            if (theResult.IsSuccess)
            {
                // The group area is looked up only after a successful swap, so the lookup happens
                // once the positions page has been swapped in.
                GroupArea spGroup = FindControl(_SERVICEPOSGroupArea) as GroupArea;
                if (spGroup != null)
                {
                    // Renaming gives the group area an ID specific to this section; for example,
                    // containerID "12342" becomes "gaServicePos_12342".
                    spGroup.ID = "gaServicePos_" + containerID;
                    DateTime dtFinalReadingDate = NullDefault.DateTimeDefault;

                    // The date at index 0 of the final reading details and the service stop date
                    // are reconciled here. The resulting date is what GetMeterDetails uses for its
                    // meter lookup, so this call has to come first.
                    theResult += GetFinalMeterDateTime(
                        Convert.ToDateTime(p_alFinalReadingDetails[0]),
                        p_dtStopDateTime,
                        out dtFinalReadingDate);

                    if (theResult.IsSuccess)
                    {
                        String strMeterId;
                        String strMeterType;
                        DateTime dtInstalledDate = NullDefault.DateTimeDefault;
                        Boolean isCompound = false;

                        // Meter ID, meter type, install date and compound flag are all outputs
                        // used later by SetControlsIDAndValues; dtInstalledDate can also replace
                        // the start date below.
                        theResult += GetMeterDetails(
                            p_eAssetType,
                            p_iPositions,
                            p_objAddress.AddressKey,
                            dtFinalReadingDate,
                            out strMeterId,
                            out strMeterType,
                            out dtInstalledDate,
                            out isCompound);

                        if (theResult.IsSuccess)
                        {
                            String sRouteName = NullDefault.StringDefault;
                            Int32 iSequenceNo = NullDefault.IntDefault;

                            // Route name and sequence are looked up only for water. For sewer and
                            // storm they keep NullDefault.StringDefault and
                            // NullDefault.IntDefault.
                            if (p_eAssetType.Equals(ServiceDefinitionAssetType.Water))
                            {
                                theResult += GetRouteAddressInfo(
                                    p_objAddress.AddressKey,
                                    p_iPositions,
                                    out sRouteName,
                                    out iSequenceNo);
                            }

                            if (theResult.IsSuccess)
                            {
                                // A start date that falls on today is replaced by the meter's
                                // installed date. p_dtStartdateTime is a value parameter, so the
                                // change affects only the readings range below and not the
                                // caller's value.
                                if (p_dtStartdateTime.Date == DateTime.Today) // update service start date
                                {
                                    p_dtStartdateTime = dtInstalledDate;
                                }


                                // Both reading dates come from index 0 of the detail lists;
                                // PopulateMeterReadingsGrid falls back to the start and stop dates
                                // when either is the default date.
                                theResult += PopulateMeterReadingsGrid(
                                    acctSrvPos,
                                    p_objAddress.AddressKey,
                                    p_iPositions,
                                    p_eAssetType,
                                    Convert.ToDateTime(p_alInitialReadingDetails[0]),
                                    Convert.ToDateTime(p_alFinalReadingDetails[0]),
                                    p_dtStartdateTime,
                                    p_dtStopDateTime
                                );

                                if (theResult.IsSuccess)
                                {
                                    // Control values are written only after the readings grid has
                                    // been filled successfully, using the same containerID that
                                    // named the group area.
                                    theResult += SetControlsIDAndValues(
                                        spGroup,
                                        Converter.CastToString(p_iPositions),
                                        p_alInitialReadingDetails,
                                        p_alFinalReadingDetails,
                                        strMeterId,
                                        strMeterType,
                                        dtInstalledDate,
                                        sRouteName,
                                        iSequenceNo,
                                        containerID,
                                        ref p_iControlTabIndex,
                                        isCompound,
                                        acctSrvPos.AccountServicePositionKey
                                    );
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Error code 2 means the swapped page had no group area; in that case neither
                    // the readings grid nor the control values are populated.
                    theResult += new Result(
                                        this,
                                        2,
                                        ResultSeverity.Error,
                                        "Unable to find gaServicePos grouparea in RenderServicePositionSections().");
                }
            }

            if (theResult.IsSuccess)
            {
                // The swap is committed only when every earlier step succeeded; on any failure
                // ToWindowObjects is not called for this section.
                theResult += ToWindowObjects(theSwap);
            }
            return theResult;
        }
        /// <summary>
        /// Appends one row describing a service position to accountServicePositions, and creates
        /// the 16-column schema first when the table's column count equals NullDefault.IntDefault.
        /// Meter and route values are resolved the same way as in RenderServicePositionSections, so
        /// the final-date-then-meter-details order applies here too. Rows are appended, so calling
        /// this once per position builds up the table the caller later passes to
        /// RenderServicePositionSectionsInGrid. If any lookup fails, no row is added for this
        /// position.
        /// </summary>
        private Result BuildAccountServicePositionDataTable(
            ref DataTable accountServicePositions,
            Int32 p_acctSrvPosKey,
            IAddress p_objAddress,
            Int32 p_iPositions,
            ServiceDefinitionAssetType p_eAssetType,
            Boolean p_bIsSubtractive,
            Double p_dConsumePer,
            DateTime p_dtStartdateTime,
            DateTime p_dtStopDateTime,
            ArrayList p_alInitialReadingDetails,
            ArrayList p_alFinalReadingDetails,
            Int32 uniqueKey
            )
        {
            Result theResult = Result.Success;

            // The schema is built only while the column count matches; later calls find the
            // columns present and skip this block. The column order here must match the positional
            // values in the Rows.Add calls below.
            if (accountServicePositions.Columns.Count == NullDefault.IntDefault)
            {
                accountServicePositions.Columns.Add(new DataColumn("gcAccountServicePositionKey", typeof(Int32)));
                accountServicePositions.Columns.Add(new DataColumn("gcAddressKey", typeof(Int32)));
                accountServicePositions.Columns.Add(new DataColumn("gcAddress", typeof(String)));
                accountServicePositions.Columns.Add(new DataColumn("gcPosition", typeof(String)));
                accountServicePositions.Columns.Add(new DataColumn("gcBillable", typeof(Decimal)));
                accountServicePositions.Columns.Add(new DataColumn("gcSubtractive", typeof(Boolean)));
                accountServicePositions.Columns.Add(new DataColumn("gcStartDate", typeof(DateTime)));
                accountServicePositions.Columns.Add(new DataColumn("gcStopDate", typeof(DateTime)));
                accountServicePositions.Columns.Add(new DataColumn("gcInitialReadingDate", typeof(DateTime)));
                accountServicePositions.Columns.Add(new DataColumn("gcFinalReadingDate", typeof(DateTime)));
                accountServicePositions.Columns.Add(new DataColumn("gcMeterId", typeof(String)));
                accountServicePositions.Columns.Add(new DataColumn("gcMeterType", typeof(String)));
                accountServicePositions.Columns.Add(new DataColumn("gcRouteSequence", typeof(String)));
                accountServicePositions.Columns.Add(new DataColumn("gcInstalledDate", typeof(DateTime)));
                accountServicePositions.Columns.Add(new DataColumn("gcCompound", typeof(bool)));
                accountServicePositions.Columns.Add(new DataColumn("gcUniqueKey", typeof(Int32)));

                // AcceptChanges after the columns are defined leaves the table with no pending
                // changes before the first row is added.
                accountServicePositions.AcceptChanges();
            }

            DateTime dtFinalReadingDate = NullDefault.DateTimeDefault;

            // This is the same final-date step as in the rendering method; if it fails, the meter
            // lookup and the row are both skipped.
            theResult += GetFinalMeterDateTime(
                Convert.ToDateTime(p_alFinalReadingDetails[0]),
                p_dtStopDateTime,
                out dtFinalReadingDate);


            if (theResult.IsSuccess)
            {
                String strMeterId;
                String strMeterType;
                DateTime dtInstalledDate = NullDefault.DateTimeDefault;
                Boolean isCompound = false;

                // The meter lookup uses the reconciled final reading date, not the raw date at
                // index 0 of the final reading details.
                theResult += GetMeterDetails(
                    p_eAssetType,
                    p_iPositions,
                    p_objAddress.AddressKey,
                    dtFinalReadingDate,
                    out strMeterId,
                    out strMeterType,
                    out dtInstalledDate,
                    out isCompound);

                if (theResult.IsSuccess)
                {
                    String sRouteName = NullDefault.StringDefault;
                    Int32 iSequenceNo = NullDefault.IntDefault;

                    // The route lookup is again limited to water; other asset types produce a
                    // route text built from the default name and sequence.
                    if (p_eAssetType.Equals(ServiceDefinitionAssetType.Water))
                    {
                        theResult += GetRouteAddressInfo(
                            p_objAddress.AddressKey,
                            p_iPositions,
                            out sRouteName,
                            out iSequenceNo);
                    }

                    if (theResult.IsSuccess)
                    {
                        // The start date stored in gcStartDate becomes the installed date when the
                        // given start date falls on today.
                        if (p_dtStartdateTime.Date == DateTime.Today) // update service start date
                        {
                            p_dtStartdateTime = dtInstalledDate;
                        }

                        String strAddress = NullDefault.StringDefault;

                        if (p_objAddress != null)
                        {
                            // AsString fills strAddress by ref. Its result is added to theResult,
                            // but the row below is added whether or not it succeeded.
                            theResult += p_objAddress.AsString(ref strAddress);

                            // The values are positional and are converted to each column's type by
                            // the DataTable. The integer position goes into the String column
                            // gcPosition, the Double consumption percentage into the Decimal
                            // gcBillable, and the reading dates are passed as strings to the
                            // DateTime columns. gcRouteSequence is the route name, " - " and the
                            // sequence, for example "North - 12".
                            accountServicePositions.Rows.Add(
                                                            p_acctSrvPosKey,
                                                            p_objAddress.AddressKey,
                                                            strAddress,
                                                            p_iPositions,
                                                            p_dConsumePer,
                                                            p_bIsSubtractive,
                                                            p_dtStartdateTime,
                                                            p_dtStopDateTime,
                                                            Converter.CastToString(p_alInitialReadingDetails[0]),
                                                            Converter.CastToString(p_alFinalReadingDetails[0]),
                                                            strMeterId,
                                                            strMeterType,
                                                            sRouteName + " - " + iSequenceNo.ToString(),
                                                            dtInstalledDate,
                                                            isCompound,
                                                            uniqueKey
                                                            );
                        }
                        else
                        {
                            // Without an address object, the address key column gets 0 and
                            // gcAddress keeps NullDefault.StringDefault.
                            accountServicePositions.Rows.Add(
                                                            p_acctSrvPosKey,
                                                            0,
                                                            strAddress,
                                                            p_iPositions,
                                                            p_dConsumePer,
                                                            p_bIsSubtractive,
                                                            p_dtStartdateTime,
                                                            p_dtStopDateTime,
                                                            Converter.CastToString(p_alInitialReadingDetails[0]),
                                                            Converter.CastToString(p_alFinalReadingDetails[0]),
                                                            strMeterId,
                                                            strMeterType,
                                                            sRouteName + " - " + iSequenceNo.ToString(),
                                                            dtInstalledDate,
                                                            isCompound,
                                                            uniqueKey
                                                            );
                        }
                    }
                }
            }
            return theResult;
        }
        /// <summary>
        /// Grid form of the position section: it swaps AccountServicePositionsGrid.ascx into a new
        /// "uccServicePosGrid" container and binds the given position table to the grid on that
        /// page. When showAddDeleteLink is false, adding and deleting rows in the grid are turned
        /// off. p_dgAddressServices must not be null, because the container is added to it without
        /// a check.
        /// </summary>
        private Result RenderServicePositionSectionsInGrid(DynamicGUI p_dgAddressServices, DataTable dtServicePosition, bool showAddDeleteLink)
        {
            Result theResult = Result.Success;


            UserControlContainer uccServicePos = new UserControlContainer();

            uccServicePos.ID = "uccServicePosGrid";
            uccServicePos.Style.Add("position", "relative");
            
            uccServicePos.FollowsBottomEdge = true;
            // The container follows both the bottom and right edges and has no fixed width, unlike
            // the single-section container, which is fixed at 651 pixels.
            uccServicePos.FollowsRightEdge = true;
            uccServicePos.ResizesToContent = true;
            uccServicePos.ClientIDMode = System.Web.UI.ClientIDMode.Static;


            theResult += p_dgAddressServices.AddUserContrlContainer(uccServicePos);

            if (theResult.IsSuccess)
            {
                CmdSwapView theSwap;
                // The swap target is the decorated form of the container ID, not the bare ID that
                // RenderServicePositionSections passes.
                theResult += SwapView(
                    GetDecoratedName(uccServicePos.ID),
                    PagePath + "/AccountServicePositionsGrid.ascx",
                    out theSwap);

                if (theResult.IsSuccess)
                {
                    GroupArea spGroup = FindControl(_SERVICEPOSGroupArea) as GroupArea;

                    // The title suffix is added only when the group area exists and the
                    // m_ShowDuplicate state value is true. That value is unboxed to Boolean, so it
                    // must hold a Boolean whenever the group area is found.
                    if (spGroup != null && (Boolean)GetStateValue(m_ShowDuplicate))
                        spGroup.Title += "– Create duplicate account service for each service position";

                    Grid grdServicePosition = FindControl(m_SERVICEPOSGrid) as Grid;
                    if (grdServicePosition != null)
                    {
                        theResult += grdServicePosition.AddData(dtServicePosition);
                        // Add and delete are only ever switched off here. When showAddDeleteLink
                        // is true, the grid keeps whatever CanAdd and CanDelete settings the page
                        // defines.
                        if (!showAddDeleteLink)
                        {
                            grdServicePosition.CanAdd = false;
                            grdServicePosition.CanDelete = false;
                        }

                    }
                    else
                    {
                        // This error, code 2, is raised when the grid is missing; it leaves
                        // theResult failed, so the swap is not committed.
                        theResult += new Result(
                                                this,
                                                2,
                                                ResultSeverity.Error,
                                                "Unable to find gaServicePos grouparea in RenderServicePositionSections().");
                    }
                }

                if (theResult.IsSuccess)
                {
                    // The swap is committed only if the container, the swap and the grid binding
                    // all succeeded.
                    theResult += ToWindowObjects(theSwap);
                }
            }

            return theResult;
        }


        /// <summary>
        /// Fills gcTrackedReadingKey and gcBillNo on each reading row from the tracked-reading
        /// records of the matching asset type. The reading keys are gathered into one list and
        /// loaded with a single LoadByMeterReadingKeys call, and each row is then matched by
        /// ReadingKey. Rows with no tracked record keep their current values. For an asset type
        /// other than water, sewer or storm nothing is loaded, and the rows only have their changes
        /// accepted.
        /// </summary>
        private Result PopulateTrackRead(ref DataTable dtMeterReadings, ServiceDefinitionAssetType assetType)
        {
            Result theResult = Result.Success;

            List<Int32> lstReadignKeys = new List<Int32>();

            for (int i = 0; i < dtMeterReadings.Rows.Count; i++)
            {
                // One key is collected per row, in row order, and duplicates are kept.
                lstReadignKeys.Add(Converter.CastToInt(dtMeterReadings.Rows[i]["gcReadingKey"]));
            }

            DataTable dtTrackedMeterReadings = null;

            // Loading is skipped when the key count does not exceed NullDefault.IntDefault;
            // dtTrackedMeterReadings then stays null and the matching step below is skipped as
            // well.
            if (lstReadignKeys.Count > NullDefault.IntDefault)
            {
                if (assetType == ServiceDefinitionAssetType.Water)
                {
                    Billing.IWaterTrackedReading objTrackedReading = ServerApplication.NewComponent<Billing.IWaterTrackedReading>();
                    // The tracked readings come back through the ref table parameter, which starts
                    // as null.
                    theResult += objTrackedReading.LoadByMeterReadingKeys(lstReadignKeys, ref dtTrackedMeterReadings);
                }
                else if (assetType == ServiceDefinitionAssetType.Sewer)
                {
                    Billing.ISewerTrackedReading objTrackedReading = ServerApplication.NewComponent<Billing.ISewerTrackedReading>();
                    theResult += objTrackedReading.LoadByMeterReadingKeys(lstReadignKeys, ref dtTrackedMeterReadings);
                }
                else if (assetType == ServiceDefinitionAssetType.Storm)
                {
                    Billing.IStormTrackedReading objTrackedReading = ServerApplication.NewComponent<Billing.IStormTrackedReading>();
                    theResult += objTrackedReading.LoadByMeterReadingKeys(lstReadignKeys, ref dtTrackedMeterReadings);
                }
            }

            // Matching runs only if the tracked-reading load succeeded; a failed load leaves every
            // row unchanged.
            if (theResult.IsSuccess)
            {
                if (dtTrackedMeterReadings != null)
                {
                    Int32 iReadingKey = NullDefault.IntDefault;
                    DataRow[] dRow;
                    foreach (DataRow dr in dtMeterReadings.Rows)
                    {
                        iReadingKey = Converter.CastToInt(dr["gcReadingKey"]);

                        // The integer key is quoted inside the filter expression; for example,
                        // reading key 42 gives "ReadingKey = '42'".
                        dRow = dtTrackedMeterReadings.Select("ReadingKey = '" + iReadingKey + "'");

                        // When several tracked records share a reading key, only the first match
                        // is copied.
                        if (dRow.Length > NullDefault.IntDefault)
                        {
                            if (assetType == ServiceDefinitionAssetType.Water)
                            {
                                // The tracked key column name differs for each asset type, while
                                // BILLKEY is read the same way for all three.
                                dr["gcTrackedReadingKey"] = Converter.CastToString(dRow[0]["WATERTRACKEDREADINGKEY"]);
                            }
                            else if (assetType == ServiceDefinitionAssetType.Sewer)
                            {
                                dr["gcTrackedReadingKey"] = Converter.CastToString(dRow[0]["SEWERTRACKEDREADINGKEY"]);
                            }
                            else if (assetType == ServiceDefinitionAssetType.Storm)
                            {
                                dr["gcTrackedReadingKey"] = Converter.CastToString(dRow[0]["STORMTRACKEDREADINGKEY"]);
                            }

                            dr["gcBillNo"] = Converter.CastToString(dRow[0]["BILLKEY"]);
                            // Accepting each updated row returns its state to unchanged after the
                            // copied values are written.
                            dr.AcceptChanges();
                        }
                    }
                }

                // The table-level AcceptChanges also covers rows that had no match and were not
                // edited.
                dtMeterReadings.AcceptChanges();
            }

            return theResult;
        }

        /// <summary>
        /// Loads the billable meter readings for a service position within a date range and binds
        /// them to the readings grid, or to its grid state when the grid control is not present.
        /// The range starts at the initial reading date, falling back to the service start date,
        /// and ends at the final reading date, falling back to the stop date. For example, with no
        /// initial reading but a start date set, the range starts at the start date; with neither
        /// set, it stays NullDefault.DateTimeDefault. After the rows are built, PopulateTrackRead
        /// adds tracked keys and bill numbers, and any failure along the way leads to a code 1
        /// error at the end.
        /// </summary>
        private Result PopulateMeterReadingsGrid(
            IAccountServicePosition accountServicePosition,
            Int32 p_iAddressKey,
            Int32 p_iPositions,
            ServiceDefinitionAssetType p_eAssetType,
            DateTime p_dtInitilMReadingDateTime,
            DateTime p_dtFinalMReadingDateTime,
            DateTime p_dtStartdateTime,
            DateTime p_dtStopDateTime)
        {
            Result theResult = Result.Success;
            DateTime startDate = NullDefault.DateTimeDefault;
            DateTime endDate = NullDefault.DateTimeDefault;

            // The initial reading date takes precedence; the service start date is used only when
            // the reading date is the default.
            if (!p_dtInitilMReadingDateTime.Equals(NullDefault.DateTimeDefault))
            {
                startDate = p_dtInitilMReadingDateTime;
            }
            else if (!p_dtStartdateTime.Equals(NullDefault.DateTimeDefault))
            {
                startDate = p_dtStartdateTime;
            }

            // The end of the range follows the same rule: the final reading date wins, the stop
            // date is the fallback, and otherwise the default remains.
            if (!p_dtFinalMReadingDateTime.Equals(NullDefault.DateTimeDefault))
            {
                endDate = p_dtFinalMReadingDateTime;
            }
            else if (!p_dtStopDateTime.Equals(NullDefault.DateTimeDefault))
            {
                endDate = p_dtStopDateTime;
            }

            DataTable dtMeterReadings = new DataTable();
            // The 24 values in each Rows.Add below are positional and must follow the column order
            // this method defines. Its result is added to theResult but does not stop the loading
            // steps that follow.
            theResult += CreateTrackedMeterReadingsDataTable(ref dtMeterReadings);

            // Retrieve meter readings for this service position
            IAccountServicePosition anAccountServicePosition = ServerApplication.NewComponent<Welririx.FinancialManagement.Billing.IAccountServicePosition>();
            // Readings are fetched through a new position component copied from the one passed in,
            // and the requested asset type is set on it before GetAllMeterReadings.
            theResult += anAccountServicePosition.CopyFrom(accountServicePosition);
            anAccountServicePosition.AccountService.ServiceOptions.AssetType = p_eAssetType;
            IComponentCollection colMR = null;
            // This flag is set when any water reading in the range comes from a compound meter,
            // and it decides whether the high and low columns stay visible.
            bool isUnitTypeCompound = NullDefault.BoolDefault;
            // SERVICEAREA_WATER
            if (p_eAssetType == ServiceDefinitionAssetType.Water)
            {
                // The collection is created up front and passed by ref to GetAllMeterReadings,
                // together with the range and MeterCollectionType.Billable.
                colMR = ServerApplication.NewComponent<IMeterReadingCollection>();

                theResult += anAccountServicePosition.GetAllMeterReadings(startDate, endDate, MeterCollectionType.Billable, ref colMR);

                // The null check guards against GetAllMeterReadings leaving the ref collection
                // null.
                if (colMR != null)
                {
                    double dHighReading;
                    double dLowReading;
                    double dUsage;
                    double dBillableUsage;
                    foreach (IMeterReading aMeterReading in colMR)
                    {
                        // These values are reset for each reading so a previous compound reading's
                        // figures don't carry into a standard one.
                        dHighReading = NullDefault.DoubleDefault;
                        dLowReading = NullDefault.DoubleDefault;
                        dUsage = NullDefault.DoubleDefault;
                        dBillableUsage = NullDefault.DoubleDefault;

                        // handle the compound meter
                        if (aMeterReading.WaterMeter.UnitType.Configuration.Equals(MeterRegisterConfig.Compound))
                        {
                            // For a compound meter, the high register goes into the high column
                            // and the regular Reading is shown as the low register. Usage and
                            // billable usage come from the compound properties.
                            dHighReading = aMeterReading.HighReading;
                            dLowReading = aMeterReading.Reading;
                            dUsage = aMeterReading.CompoundUsage;
                            dBillableUsage = aMeterReading.CompoundBillableUsage;
                            isUnitTypeCompound = true;
                        }
                        else
                        {
                            // Standard meters use the plain usage figures and leave high and low
                            // at NullDefault.DoubleDefault.
                            dUsage = aMeterReading.Usage;
                            dBillableUsage = aMeterReading.BillableUsage;
                        }

                        // The leading count is always 1 and the tracked entry key starts as
                        // NullDefault.StringDefault. Each remaining value maps in order onto the
                        // table's columns.
                        dtMeterReadings.Rows.Add(
                            1, // count, always 1 since these are sorted by date
                            aMeterReading.ReadingKey,
                            aMeterReading.ReadingDateTime,
                            NullDefault.StringDefault, // TrackedEntryKey
                            aMeterReading.WaterMeter.ID,
                            aMeterReading.Reading,
                            dUsage,
                            dBillableUsage,
                            aMeterReading.IsCycle,
                            aMeterReading.IsNoRead,
                            aMeterReading.IsAudit,
                            aMeterReading.ReaderCode.Code,
                            aMeterReading.ProblemCode.Code,
                            aMeterReading.IsEstimate,
                            aMeterReading.IsInitial,
                            aMeterReading.IsFinal,
                            aMeterReading.IsReadyToBill,
                            aMeterReading.ReadBy.Name,
                            aMeterReading.Source.Code,
                            aMeterReading.Reason.Code,
                            aMeterReading.FieldNotes,
                            aMeterReading.Inspection,
                            dHighReading,
                            dLowReading
                            );
                    }

                    // Tracked keys are attached after all rows exist, so a single batched load
                    // covers every reading in the range.
                    theResult += PopulateTrackRead(ref dtMeterReadings, p_eAssetType);
                }
            }

            // SERVICEAREA_SEWER
            else if (p_eAssetType == ServiceDefinitionAssetType.Sewer)
            {
                colMR = ServerApplication.NewComponent<AssetManagement.Sewer.IMeterReadingCollection>();

                theResult += anAccountServicePosition.GetAllMeterReadings(startDate, endDate, MeterCollectionType.Billable, ref colMR);

                if (colMR != null)
                {
                    foreach (AssetManagement.Sewer.IMeterReading aMeterReading in colMR)
                    {
                        // Sewer rows have no problem-code or high/low data here: IsNoRead and
                        // IsAudit are fixed to true, the problem code to
                        // NullDefault.StringDefault, and high and low to
                        // NullDefault.DoubleDefault.
                        dtMeterReadings.Rows.Add(
                            1, // count, always 1 since these are sorted by date
                            aMeterReading.ReadingKey,
                            aMeterReading.ReadingDateTime,
                            NullDefault.StringDefault, // TrackedEntryKey
                            aMeterReading.SewerMeter.ID,
                            aMeterReading.Reading,
                            aMeterReading.Usage,
                            aMeterReading.BillableUsage,
                            aMeterReading.IsCycle,
                            true,
                            true,
                            aMeterReading.ReaderCode.Code,
                            NullDefault.StringDefault,
                            aMeterReading.IsEstimate,
                            aMeterReading.IsInitial,
                            aMeterReading.IsFinal,
                            aMeterReading.IsReadyToBill,
                            aMeterReading.ReadBy.Name,
                            aMeterReading.Source.Code,
                            aMeterReading.Reason.Code,
                            aMeterReading.FieldNotes,
                            aMeterReading.Inspection,
                            NullDefault.DoubleDefault,
                            NullDefault.DoubleDefault
                            );
                    }

                    theResult += PopulateTrackRead(ref dtMeterReadings, p_eAssetType);
                }
            }

            // SERVICEAREA_STORM
            else if (p_eAssetType == ServiceDefinitionAssetType.Storm)
            {
                colMR = ServerApplication.NewComponent<AssetManagement.Storm.IMeterReadingCollection>();

                theResult += anAccountServicePosition.GetAllMeterReadings(startDate, endDate, MeterCollectionType.Billable, ref colMR);

                if (colMR != null)
                {
                    foreach (AssetManagement.Storm.IMeterReading aMeterReading in colMR)
                    {
                        // Storm rows use the same fixed values as sewer rows, with the meter ID
                        // taken from the storm meter.
                        dtMeterReadings.Rows.Add(
                            1, // count, always 1 since these are sorted by date
                            aMeterReading.ReadingKey,
                            aMeterReading.ReadingDateTime,
                            NullDefault.StringDefault, // TrackedEntryKey
                            aMeterReading.StormMeter.ID,
                            aMeterReading.Reading,
                            aMeterReading.Usage,
                            aMeterReading.BillableUsage,
                            aMeterReading.IsCycle,
                            true,
                            true,
                            aMeterReading.ReaderCode.Code,
                            NullDefault.StringDefault,
                            aMeterReading.IsEstimate,
                            aMeterReading.IsInitial,
                            aMeterReading.IsFinal,
                            aMeterReading.IsReadyToBill,
                            aMeterReading.ReadBy.Name,
                            aMeterReading.Source.Code,
                            aMeterReading.Reason.Code,
                            aMeterReading.FieldNotes,
                            aMeterReading.Inspection,
                            NullDefault.DoubleDefault,
                            NullDefault.DoubleDefault
                            );
                    }

                    theResult += PopulateTrackRead(ref dtMeterReadings, p_eAssetType);
                }
            }

            // Binding is skipped after any earlier failure, so nothing is bound to the grid or
            // grid state in that case.
            if (theResult.IsSuccess)
            {
                Grid grdMeterReadings = FindControl(_READINGSGrid) as Grid;
                if (grdMeterReadings != null)
                {
                    // High and low columns are hidden for sewer and storm, and for water when no
                    // reading in the range came from a compound meter. For example, a water
                    // position with one compound reading among several standard ones keeps both
                    // columns visible.
                    if (p_eAssetType != ServiceDefinitionAssetType.Water || !isUnitTypeCompound)
                    {
                        grdMeterReadings.Columns["gcHighReading"].Visible = false;
                        grdMeterReadings.Columns["gcLowReading"].Visible = false;

                    }
                    if (theResult.IsSuccess)
                    {
                        theResult += grdMeterReadings.AddData(dtMeterReadings, false);
                    }
                }

                else
                {
                    // When the grid control cannot be found, the data goes into the grid state
                    // located by GetControlValueContaining instead. Error code 2 is added only if
                    // neither is found.
                    GridState gsMeterReadings = GetControlValueContaining(_READINGSGrid) as GridState;
                    if (gsMeterReadings != null)
                        theResult += gsMeterReadings.AddData(dtMeterReadings, false);
                    else
                        theResult += new Result(
                                            this,
                                            2,
                                            ResultSeverity.Error,
                                            "Unable to find gsReadings GridState in PopulateMeterReadingsGrid().");
                }
            }

            // This message is added for any failure in the method, including loading readings or
            // tracked readings, not only for a failed binding.
            if (!theResult.IsSuccess)
            {
                theResult += new Result(
                    this,
                    1,
                    ResultSeverity.Error,
                    "Unable to load tracked meter readings in PopulateMeterReadingsGrid()."
                );
            }

            return theResult;
        }

        #endregion
    }
}
